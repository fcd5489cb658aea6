/*
 * Adds a localized level label and trait icons to the bare card presenter. A click opens a
 * CardInfoAlert with the card's properties at its current level.
 */
using MELROREN.Battle;
using MELROREN.Model;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    public class UICardPresenter : UIBareCardPresenter
    {
        [SerializeField]
        TextMeshProUGUI LevelLabel;
        [SerializeField]
        TraitIconController icons;

        public override void SetCard(PlayerCard card)
        {
            // The base call sets Card, which SetProperties reads for the level.
            base.SetCard(card);
            icons.Initialize(card.Properties, card.Level, false);
            SetProperties();
        }

        public virtual void OnCardClicked()
        {
            IXBERO.AlertSystem.AlertController.Instance.Show<CardInfoAlert>(
                (alert) =>
                {
                    // Card is read when the callback runs, so the alert shows the level at that
                    // moment.
                    alert.Init(Card.Properties, Card.Level);
                },
                null);
        }

        void SetProperties()
        {
            // Builds "{0} {1}" from the "level" key, with its first character made upper case,
            // followed by the level number.
            IXBERO.Localization.TextLocalizer.SetOriginalText(LevelLabel, IXBERO.Localization.Localization.Format("{0} {1}", new IXBERO.Localization.Localization.RawString[] { IXBERO.Localization.Localization.FirstCharToUpper(IXBERO.Localization.Localization.Key("level")), IXBERO.Localization.Localization.Integer(Card.Level) }), true, true);
        }

    }
}
