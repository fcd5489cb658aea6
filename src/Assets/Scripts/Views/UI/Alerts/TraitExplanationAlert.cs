/*
 * Fills the alert's title and text with the localized name and explanation of one trait, looked up
 * through CalrofenLocalizations; calling ShowExplanation again switches the trait shown.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// Explains one trait: its name and what it does.
    /// </summary>
    public class TraitExplanationAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI explanation;

        public void ShowExplanation(CardProperties.Trait trait)
        {
            title.SetOriginalText(CalrofenLocalizations.GetTraitName(trait));
            explanation.SetOriginalText(CalrofenLocalizations.GetTraitExplanation(trait));
        }
    }
}
