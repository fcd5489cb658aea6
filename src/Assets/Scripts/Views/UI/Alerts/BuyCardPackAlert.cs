using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.Model;
using MELROREN.Properties;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows what a card pack of the shop may hold (the cards with their chances, how many of each rarity) and its price
    /// before it is bought; the buy button buys it.
    /// </summary>
    public class BuyCardPackAlert : Alert
    {
        private Action _buy;

        public Dictionary<PlayerCard, int> PossibleCards { get; private set; }
        public Dictionary<CardProperties.CardRarity, int> ChanceForRarity { get; private set; }
        public Dictionary<CardProperties.CardRarity, int> AmountForRarity { get; private set; }
        public long DiamondCost { get; private set; }

        public void SetData(Dictionary<PlayerCard, int> possibleCards, Dictionary<CardProperties.CardRarity, int> chanceForRarity,
            Dictionary<CardProperties.CardRarity, int> amountForRarity, long diamondCost, Action buy)
        {
            PossibleCards = possibleCards;
            ChanceForRarity = chanceForRarity;
            AmountForRarity = amountForRarity;
            DiamondCost = diamondCost;
            _buy = buy;
        }

        public void OnBuyClicked()
        {
            Hide();
            _buy();
        }
    }
}
