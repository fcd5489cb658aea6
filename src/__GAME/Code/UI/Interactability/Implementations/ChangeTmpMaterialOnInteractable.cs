/*
 * Assigns one of two serialized font materials to a TextMeshPro text whenever the observed
 * interactable state changes, including once on enable. Without a target it does nothing.
 */
using UnityEngine;

namespace MELROREN.UI
{
    public class ChangeTmpMaterialOnInteractable : OnInteractableChangedListener
    {
        [SerializeField] protected TMPro.TextMeshProUGUI target;
        [SerializeField] private Material interactableMaterial;
        [SerializeField] private Material nonInteractableMaterial;

        protected override void OnInteractableChanged(bool isInteractable)
        {
            if (target != null)
            {
                target.fontMaterial = isInteractable ? interactableMaterial : nonInteractableMaterial;
            }
        }
    }
}
