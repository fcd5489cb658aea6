/*
 * Sets the target Graphic's color to one of two serialized colors whenever the observed
 * interactable state changes. A missing target is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class ChangeGraphicColorOnInteractable : ChangeGraphicOnInteractable
    {
        [SerializeField] private Color interactableColor;
        [SerializeField] private Color nonInteractableColor;

        protected override void OnInteractableChanged(bool isInteractable)
        {
            if (target != null)
            {
                target.color = isInteractable ? interactableColor : nonInteractableColor;
            }
        }
    }
}
