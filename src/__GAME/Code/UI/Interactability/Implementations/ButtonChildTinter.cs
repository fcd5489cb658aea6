/*
 * Drives the inherited child tinting from the required Button's interactable flag. The button is
 * fetched in Awake, before the base class's Start reads it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    [RequireComponent(typeof(Button))]
    public class ButtonChildTinter : InteractableChildTinter
    {
        private Button _button;

        protected override bool IsCurrentlyInteractable => _button.interactable;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }
    }
}
