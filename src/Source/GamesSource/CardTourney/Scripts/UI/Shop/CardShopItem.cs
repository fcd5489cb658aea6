using System;
using MELROREN.Properties;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// A card of the shop's offer, for coins. Each copy bought (today) raises the price of the next one by the card shop's
    /// cost increase, a share of the base price.
    /// </summary>
    public class CardShopItem : ShopItem
    {
        /// <summary>How many copies the player chose to buy.</summary>
        public enum PurchaseAmountType
        {
            One,
            Five,
            Upgrade
        }

        private readonly int _cost;
        private readonly int _timesBought;
        private readonly float _costIncreaseAmount;

        public CardShopItem(int cost, int timesBought, string cardName)
        {
            _cost = cost;
            _timesBought = timesBought;
            _costIncreaseAmount = new CardShopProperties().CostIncreaseAmount;
            CardName = cardName;
        }

        public string CardName { get; private set; }

        public PurchaseAmountType AmountType { get; set; }

        /// <summary>The price of the next <paramref name="amount"/> copies.</summary>
        public long CoinCost(int amount)
        {
            long total = 0;
            for (int i = 0; i < amount; i++)
            {
                total += (long) Math.Round(_cost * (1f + _costIncreaseAmount * (_timesBought + i)));
            }
            return total;
        }
    }
}
