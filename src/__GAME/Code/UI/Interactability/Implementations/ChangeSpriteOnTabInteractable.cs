/*
 * Picks an Image sprite from two inputs: whether the tab view is active and whether the observed
 * source is interactable. It listens to both the tab's active-state event and the inherited
 * interactable event, subscribing and unsubscribing as the component is enabled and disabled. Each
 * notification supplies only its own value, and the other value is read fresh at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI.TabSystem
{
    public class ChangeSpriteOnTabInteractable : OnInteractableChangedListener
    {
        [SerializeField] private TabButtonView tab;
        [SerializeField] private Image target;
        [SerializeField] private Sprite interactableActiveImage;
        [SerializeField] private Sprite interactableInactiveImage;
        [SerializeField] private Sprite nonInteractableImage;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (tab != null)
            {
                tab.ActiveStateChangedEvent += OnActiveStateChanged;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (tab != null)
            {
                tab.ActiveStateChangedEvent -= OnActiveStateChanged;
            }
        }

        protected virtual void OnActiveStateChanged(bool isActive)
        {
            UpdateSprite(isActive);
        }
        
        protected override void OnInteractableChanged(bool isInteractable)
        {
            UpdateSprite(isInteractable : isInteractable);
        }

        private void UpdateSprite(bool? isActive = null, bool? isInteractable = null)
        {
            if (target != null && tab != null)
            {
                if (isActive == null)
                {
                    isActive = tab.IsActive;
                }
                if (isInteractable == null)
                {
                    isInteractable = eventSource.IsCurrentlyInteractable;
                }
                // Non-interactable takes precedence over the tab state. For example, interactable
                // but inactive gives the inactive sprite, while not interactable gives the
                // non-interactable sprite whether the tab is active or not.
                target.sprite = isInteractable.Value ? isActive.Value ? interactableActiveImage : interactableInactiveImage : nonInteractableImage;
            }
        }
    }
}
