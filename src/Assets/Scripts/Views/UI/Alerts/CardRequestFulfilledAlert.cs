/*
 * Shows a card the player had requested, along with the localized count of copies donated. The
 * card is found in the player's found-card collection by matching its name against the request
 * entry.
 */
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Utilities;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    public class CardRequestFulfilledAlert : Alert
    {
        [SerializeField] private UIBareCardPresenter card = null;
        [SerializeField] private TextMeshProUGUI title = null;
        [SerializeField] private TextMeshProUGUI cardAmount = null;

        /// <summary>
        /// Only the card and the amount are filled in here; the amount uses the "amount" format
        /// with entry.AmountDonated.
        /// </summary>
        public void SetData(MELRORENFeedController.CardRequestEntry entry)
        {
            // Find the player's card with the requested name.
            PlayerCard cardType = RootController.Instance.Player.FoundCardCollection.Find(
                x => x.Name == entry.CardName);

            // Show that card.
            card.SetCard(cardType);

            // Set amount.
            cardAmount.SetOriginalText(Local.Format(Local.Key("amount"), Local.Integer(entry.AmountDonated)));
        }
    }
}
