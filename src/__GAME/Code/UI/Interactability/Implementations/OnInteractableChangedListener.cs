/*
 * Base for components that react to an observable's interactable state. On enable it applies the
 * current value once, then follows the change event until disabled. Without an event source it
 * does nothing.
 */
using UnityEngine;

namespace MELROREN.UI
{
    public abstract class OnInteractableChangedListener : MonoBehaviour
    {
        [SerializeField] protected InteractableObservable eventSource;
        protected abstract void OnInteractableChanged(bool isInteractable);

        protected virtual void OnEnable()
        {
            if (eventSource != null)
            {
                OnInteractableChanged(eventSource.IsCurrentlyInteractable);
                eventSource.InteractableChangedEvent += OnInteractableChanged;
            }
        }

        protected virtual void OnDisable()
        {
            if (eventSource != null)
            {
                eventSource.InteractableChangedEvent -= OnInteractableChanged;
            }
        }
    }
}
