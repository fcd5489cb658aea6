/*
 * Shows one name/value row for a card property. Init passes both raw strings to the localizer, one
 * per text field, with the same two flags.
 */
using IXBERO.Localization;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    public class CardPropertyPresenter : MonoBehaviour
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that UI assignes to this

        [SerializeField]
        TextMeshProUGUI nameField;
        [SerializeField]
        TextMeshProUGUI valueField;

        #pragma warning restore 0649

        public void Init(Localization.RawString name, Localization.RawString value)
        {
            TextLocalizer.SetOriginalText(nameField, name, true, true);
            TextLocalizer.SetOriginalText(valueField, value, true, true);
        }
    }
}
