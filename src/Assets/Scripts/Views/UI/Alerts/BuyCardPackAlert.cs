/*
 * Fills the alert from one SetData call and buys through the callback given there. Each call
 * destroys the card presenters of the previous call before making one per possible card, so the
 * alert can be filled again. The rarity and price texts are RawStrings, translated when shown.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Model;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows what a card pack of the shop may hold (the cards with their chances, how many of each rarity) and its price
    /// before it is bought; the buy button buys it.
    /// </summary>
    public class BuyCardPackAlert : Alert
    {
        [SerializeField] private CardAtLevelPresenter cardPresenterPrefab = null;
        [SerializeField] private RectTransform cardRoot = null;
        [SerializeField] private TextMeshProUGUI raritiesText = null;
        [SerializeField] private TextMeshProUGUI priceText = null;

        private readonly List<CardAtLevelPresenter> _cardPresenters = new List<CardAtLevelPresenter>();
        /// <summary>
        /// Stored by SetData and run by OnBuyClicked after the alert hides, so SetData has to come
        /// first.
        /// </summary>
        private Action _buy;

        public void SetData(Dictionary<PlayerCard, int> possibleCards, Dictionary<CardProperties.CardRarity, int> chanceForRarity,
            Dictionary<CardProperties.CardRarity, int> amountForRarity, long diamondCost, Action buy)
        {
            _buy = buy;

            foreach (var presenter in _cardPresenters)
            {
                Destroy(presenter.gameObject);
            }
            _cardPresenters.Clear();

            foreach (var card in possibleCards.Keys)
            {
                var presenter = Instantiate(cardPresenterPrefab);
                // With worldPositionStays false, the presenter keeps its prefab's local layout
                // under cardRoot.
                presenter.transform.SetParent(cardRoot, false);
                presenter.SetCard(card.Properties, card.Level, cardRoot.rect.width);
                _cardPresenters.Add(presenter);
            }

            var rarities = Localization.Literal(string.Empty);
            foreach (var rarity in amountForRarity.Keys)
            {
                // Each pass puts the text so far in front of one more line: amounts 2 and 1 with
                // chances 70 and 30 give two lines ending ": 2 (70%)" and ": 1 (30%)".
                // chanceForRarity must hold every key of amountForRarity, or its indexer throws
                // here.
                rarities = Localization.Format("{0}{1}: {2} ({3}%)\n", rarities, CalrofenLocalizations.GetRarity(rarity),
                    Localization.Integer(amountForRarity[rarity]), Localization.Integer(chanceForRarity[rarity]));
            }
            raritiesText.SetOriginalText(rarities);
            priceText.SetOriginalText(Localization.Integer(diamondCost));
        }

        public void OnBuyClicked()
        {
            Hide();
            _buy();
        }
    }
}
