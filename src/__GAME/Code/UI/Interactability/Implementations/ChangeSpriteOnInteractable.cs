/*
 * Swaps an Image's sprite between an interactable and a non-interactable sprite whenever the
 * observed state changes, starting with the current state on enable. Nothing happens without a
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class ChangeSpriteOnInteractable : OnInteractableChangedListener
    {
        [SerializeField] private Image target;
        [SerializeField] private Sprite interactableImage;
        [SerializeField] private Sprite nonInteractableImage;

        protected override void OnInteractableChanged(bool isInteractable)
        {
            if (target != null)
            {
                target.sprite = isInteractable ? interactableImage : nonInteractableImage;
            }
        }
    }
}
