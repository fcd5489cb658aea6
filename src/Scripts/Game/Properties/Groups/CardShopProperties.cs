/*
 * Reads the cardShop balance group: a card price per rarity, the interval between new cards, a
 * cost increase amount and the legendary day. Each getter queries the base class on every access
 * rather than caching, and GetCardCostForRarity routes a rarity to the matching price getter.
 */
namespace MELROREN.Properties
{
    using System;
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("cardShop", true)]
    public class CardShopProperties : BaseProperties
    {
        private const string CommonCostKey = "commonCost";
        private const string RareCostKey = "rareCost";
        private const string EpicCostKey = "epicCost";
        private const string LegendaryCostKey = "legendaryCost";
        private const string NewCardsEverySecondsKey = "newCardsEverySeconds";
        private const string CostIncreaseAmountKey = "costIncreaseAmount";
        private const string LegendaryDayKey = "legendaryDay";

        public CardShopProperties() : base("cardShop")
        {
        }

        [BalanceProperty("commonCost")]
        public int CommonCost
        {
            get { return GetProperty(CommonCostKey, 0); }
        }

        [BalanceProperty("rareCost")]
        public int RareCost
        {
            get { return GetProperty(RareCostKey, 0); }
        }

        [BalanceProperty("epicCost")]
        public int EpicCost
        {
            get { return GetProperty(EpicCostKey, 0); }
        }

        [BalanceProperty("legendaryCost")]
        public int LegendaryCost
        {
            get { return GetProperty(LegendaryCostKey, 0); }
        }

        [BalanceProperty("newCardsEverySeconds")]
        public int NewCardsEverySeconds
        {
            // The default is 60 * 60 * 24 = 86400 seconds, which is one day.
            get { return GetProperty(NewCardsEverySecondsKey, 60 * 60 * 24); }
        }

        [BalanceProperty("costIncreaseAmount")]
        public float CostIncreaseAmount
        {
            get { return GetProperty(CostIncreaseAmountKey, 0.0f); }
        }

        [BalanceProperty("legendaryDay")]
        public DayOfWeek LegendaryDay
        {
            get
            {
                // The stored index counts from Monday (0) to Sunday (6), unlike DayOfWeek, where
                // Sunday is 0. A direct cast would shift every day by one, so the switch maps each
                // index explicitly.
                int dayOfWeekIndex = GetProperty(LegendaryDayKey, 0);

                switch (dayOfWeekIndex)
                {
                    case 0:
                        return DayOfWeek.Monday;
                    case 1:
                        return DayOfWeek.Tuesday;
                    case 2:
                        return DayOfWeek.Wednesday;
                    case 3:
                        return DayOfWeek.Thursday;
                    case 4:
                        return DayOfWeek.Friday;
                    case 5:
                        return DayOfWeek.Saturday;
                    case 6:
                        return DayOfWeek.Sunday;
                    // Any index outside 0..6, such as 7 or -1, is logged with its full key and
                    // treated as Sunday.
                    default:
                        Debug.LogErrorFormat("Found invalid day of week index in properties at {0}.{1}: {2}", BaseKey,
                            LegendaryDayKey, dayOfWeekIndex);
                        return DayOfWeek.Sunday;
                }
            }
        }

        /// <summary>
        /// Maps a rarity to its price getter, so each call rereads the property. An enum value not
        /// listed below is logged and costs 0.
        /// </summary>
        public int GetCardCostForRarity(CardProperties.CardRarity rarity)
        {
            switch (rarity)
            {
                case CardProperties.CardRarity.Common:
                    return CommonCost;
                case CardProperties.CardRarity.Rare:
                    return RareCost;
                case CardProperties.CardRarity.Epic:
                    return EpicCost;
                case CardProperties.CardRarity.Legendary:
                    return LegendaryCost;
                default:
                    Debug.LogErrorFormat("Can't determine the cost of unknown card rarity: {0}", rarity);
                    return 0;
            }
        }
    }
}
