using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Battle;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows a card at a level: its name, level, description and traits (a trait icon explains its trait when clicked).
    /// </summary>
    public class CardInfoAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI levelLabel;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private TraitIconController traitIcons;

        public void Init(CardProperties card, int level)
        {
            title.SetOriginalText(CalrofenLocalizations.GetCardName(card));
            levelLabel.SetOriginalText(Localization.Format("{0} {1}", Localization.Key("level"), Localization.Integer(level)));
            description.SetOriginalText(CalrofenLocalizations.GetCardDescription(card));
            traitIcons.Initialize(card, level, false);
        }
    }
}
