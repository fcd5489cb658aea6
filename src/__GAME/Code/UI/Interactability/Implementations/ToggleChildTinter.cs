/*
 * Tints children by the Toggle's on state rather than by its interactability, and also swaps
 * sprites between an on graphic and an off graphic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleChildTinter : InteractableChildTinter
    {
        [SerializeField] private Sprite onGraphic;
        [SerializeField] private Sprite offGraphic;
        private Toggle _toggle;
        private Image _image;

        protected override bool IsCurrentlyInteractable => _toggle.isOn;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            _image = GetComponent<Image>();
        }

        protected override void SetColors()
        {
            base.SetColors();
            // With the sprite-swap transition, the highlighted sprite also follows the on state,
            // so hovering shows the matching graphic. An Image on the same object, if present,
            // receives that sprite directly.
            if (_toggle.transition == Selectable.Transition.SpriteSwap)
            {
                SpriteState spriteState = _toggle.spriteState;
                spriteState.highlightedSprite = _interactable ? onGraphic : offGraphic;
                _toggle.spriteState = spriteState;
            }

            if (_image != null)
            {
                _image.sprite = _interactable ? onGraphic : offGraphic;
            }
        }
    }
}
