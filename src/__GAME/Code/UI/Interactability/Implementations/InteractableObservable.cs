/*
 * Watches a Selectable's interactable flag by polling in Update, also in edit mode, and raises an
 * event with the new value whenever the flag flips. With no target it reports interactable.
 * Listeners subscribe to the event, and derived classes may redefine both the flag and the target.
 */
using System;
using MELROREN.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    [ExecuteInEditMode]
    public class InteractableObservable : MonoBehaviour
    {
        [SerializeField] private Selectable target;
        protected bool _interactable;
        public event Action<bool> InteractableChangedEvent;

        public virtual bool IsCurrentlyInteractable => target == null || target.interactable;

        protected virtual Selectable Target
        {
            get { return target; }
            set
            {
                // Setting the target raises the event when either the target object or the cached
                // flag changed, but never when the new target is null.
                bool fireEvent = target != value;
                target = value;
                if (target != null)
                {
                    bool wasInteractable = _interactable;
                    _interactable = IsCurrentlyInteractable;
                    fireEvent |= wasInteractable != _interactable;
                }

                if (fireEvent && target != null)
                {
                    InteractableChangedEvent.Fire(_interactable);
                }
            }
        }

        private void OnEnable()
        {
            _interactable = IsCurrentlyInteractable;
        }

        private void Update()
        {
            if (_interactable != IsCurrentlyInteractable)
            {
                ToggleInternalInteractableState();
            }
        }

        protected virtual void ToggleInternalInteractableState()
        {
            _interactable = !_interactable;
            InteractableChangedEvent.Fire(_interactable);
        }
    }
}
