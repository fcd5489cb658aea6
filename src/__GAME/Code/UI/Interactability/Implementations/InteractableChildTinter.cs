/*
 * Polls a subclass-defined interactable flag every frame. When the flag differs from the cached
 * value, it reapplies colors, shadow colors and font materials to the configured child entries.
 * Start seeds the cache from the flag and applies everything once, so a subclass must have its
 * source ready by then. Subclasses supply the flag and may extend SetColors.
 */
using UnityEngine;

namespace MELROREN.UI
{
    public abstract class InteractableChildTinter : MonoBehaviour
    {
        /// <summary>
        /// The arrays start empty, so the loops run without error even when nothing is configured.
        /// Null entries and entries without a target are skipped.
        /// </summary>
        [SerializeField] private GraphicToTint[] graphicTargets = new GraphicToTint[0];
        [SerializeField] private ShadowToTint[] shadowTargets = new ShadowToTint[0];
        [SerializeField] private TmpMaterialToTint[] fontMaterialTargets = new TmpMaterialToTint[0];
        protected bool _interactable;
        protected abstract bool IsCurrentlyInteractable { get; }

        private void Start()
        {
            _interactable = IsCurrentlyInteractable;
            SetColors();
        }

        private void Update()
        {
            if (_interactable != IsCurrentlyInteractable)
            {
                OnInteractableChanged();
            }
        }

        protected virtual void OnInteractableChanged()
        {
            // Flipping the cache instead of rereading the flag is enough here: the flag is a bool,
            // and Update calls this only when the cache differs from it.
            _interactable = !_interactable;
            SetColors();
        }

        protected virtual void SetColors()
        {
            for (int i = 0, count = graphicTargets.Length; i < count; i++)
            {
                GraphicToTint graphicEntry = graphicTargets[i];
                if (graphicEntry == null || graphicEntry.target == null)
                {
                    continue;
                }

                graphicEntry.target.color = _interactable ? 
                    graphicEntry.interactableColor : graphicEntry.nonInteractableColor;
            }
            
            for (int i = 0, count = shadowTargets.Length; i < count; i++)
            {
                ShadowToTint graphicEntry = shadowTargets[i];
                if (graphicEntry == null || graphicEntry.target == null)
                {
                    continue;
                }

                graphicEntry.target.effectColor = _interactable ? 
                    graphicEntry.interactableColor : graphicEntry.nonInteractableColor;
            }
            
            for (int i = 0, count = fontMaterialTargets.Length; i < count; i++)
            {
                TmpMaterialToTint fontEntry = fontMaterialTargets[i];
                if (fontEntry == null || fontEntry.target == null)
                {
                    continue;
                }

                fontEntry.target.fontMaterial = _interactable ? 
                    fontEntry.interactableMaterial : fontEntry.nonInteractableMaterial;
            }
        }
    }
}
