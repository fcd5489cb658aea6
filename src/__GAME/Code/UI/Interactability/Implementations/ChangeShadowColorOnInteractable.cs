/*
 * Switches a Shadow effect's color between two serialized colors as the observed interactable
 * state changes. The listener base also applies the current state on enable, and a missing target
 * is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class ChangeShadowColorOnInteractable : OnInteractableChangedListener
    {
        [SerializeField] protected Shadow target;
        [SerializeField] private Color interactableColor;
        [SerializeField] private Color nonInteractableColor;

        protected override void OnInteractableChanged(bool isInteractable)
        {
            if (target != null)
            {
                target.effectColor = isInteractable ? interactableColor : nonInteractableColor;
            }
        }
    }
}
