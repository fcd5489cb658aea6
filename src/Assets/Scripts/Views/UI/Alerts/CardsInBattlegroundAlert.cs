using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using TMPro;
using IXBERO.Core.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows a list of cards in the battleground.
    /// </summary>
    public class CardsInBattlegroundAlert : Alert
    {
        [SerializeField] private UICardPresenter cardPrefab = null;
        [SerializeField] private Transform cardsParent = null;
        [SerializeField] private TextMeshProUGUI title = null;
        [SerializeField] private ScrollRect scrollRect = null;

        /// <summary>
        /// The card presenters to show.
        /// </summary>
        private List<UICardPresenter> _cardPresenters = new List<UICardPresenter>();

        /// <summary>
        /// Sets the data for this alert.
        /// </summary>
        /// <param name="territoryNumber">Territory number</param>
        public void SetData(int territoryNumber)
        {
            title.SetOriginalText(CalrofenLocalizations.GetBattlegroundName(territoryNumber));

            GameProperties gameProperties = new GameProperties();

            // Get card properties in the battleground. If all battlegrounds are unlocked, get all the cards up to (and including) this battleground.
            List<CardProperties> cardProperties;
            if (gameProperties.IncludeAllUnlockedBattlegrounds)
            {
                int currentBattleground = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number;

                cardProperties = CardProperties.AllCardProperties.Where(x => x.UnlockTerritory <= currentBattleground);
            }
            else
            {
                cardProperties = CardProperties.AllCardProperties.Where(x => x.UnlockTerritory == 1 || x.UnlockTerritory == territoryNumber);
            }

            cardProperties.Sort((lhs, rhs) => 
            {
                int result = lhs.UnlockTerritory.CompareTo(rhs.UnlockTerritory) * -1;

                if (result == 0)
                {
                    result = lhs.BaseKey.CompareTo(rhs.BaseKey);
                }

                return result;
            });

            // Show cards.
            int cardCount = cardProperties.Count;

            // Hide unused card presenters.
            for (int i = _cardPresenters.Count - 1; i >= cardCount; i--)
            {
                _cardPresenters[i].gameObject.SetActive(false);
            }

            // Show used card presenters (and create missing ones).
            int numCardPresenters = _cardPresenters.Count;

            for (int i = 0; i < cardCount; i++)
            {
                // Create new card presenter if needed.
                if (i >= numCardPresenters)
                {
                    GameObject obj = Instantiate(cardPrefab.gameObject);
                    obj.transform.SetParent(cardsParent, false);

                    _cardPresenters.Add(obj.GetComponent<UICardPresenter>());
                }

                _cardPresenters[i].gameObject.SetActive(true);

                // Populate the card presenter with the new card.
                _cardPresenters[i].SetCard(new PlayerCard(cardProperties[i]));
            }

            scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
