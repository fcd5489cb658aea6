/*
 * Reads the coinShop group as two parallel lists, coin amounts and diamond prices. CoinShopItems
 * fetches both once per call and pairs them by index into purchasable items.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("coinShop", true)]
    public class CoinShopProperties : BaseProperties
    {
        private const string ItemsKey = "items";
        private const string DiamondPricesKey = "diamondPrices";

        public CoinShopProperties() : base("coinShop")
        {
        }

        /// <summary>
        /// One shop entry: the coins granted for a diamond price, both taken from the same index of
        /// the two lists.
        /// </summary>
        public struct CoinShopItem
        {
            public long CoinsAmount;
            public long PriceInDiamonds;
        }

        public List<CoinShopItem> CoinShopItems
        {
            get
            {
                List<long> items = Items;
                List<long> diamondPrices = DiamondPrices;

                // A length mismatch is only logged; the loop below still pairs entries up to the
                // shorter length.
                if (items.Count != diamondPrices.Count)
                {
                    Debug.LogErrorFormat(
                        "The amount of items ({0}) differs from the amount of diamond prices ({1}). I'm returning the largest " +
                        "possible list.", items.Count, diamondPrices.Count);
                }

                var result = new List<CoinShopItem>();
                // Stops at the shorter list, so items [100, 500, 1200] with prices [10, 45] give
                // two entries, and the 1200-coin item is dropped.
                for (int i = 0, count = System.Math.Min(items.Count, diamondPrices.Count); i < count; i++)
                {
                    result.Add(new CoinShopItem {CoinsAmount = items[i], PriceInDiamonds = diamondPrices[i]});
                }

                return result;
            }
        }

        [BalanceProperty("items")]
        public List<long> Items
        {
            get { return GetProperty(ItemsKey, new List<long>()); }
        }

        [BalanceProperty("diamondPrices")]
        public List<long> DiamondPrices
        {
            get { return GetProperty(DiamondPricesKey, new List<long>()); }
        }
    }
}
