/*
 * Exposes one card pack's balance data, looked up under a key derived from its pack type, as typed
 * properties and per-battleground getters. Plain values come through the base class's GetProperty
 * and GetOptionalProperty, which are given a fallback. Per-battleground values are read from lists
 * through GetOptionalPropertyAt, which takes a 1-based battleground number and returns the
 * fallback when the key is absent or the number is out of range. Cost, Chance and MaxAmount pick
 * the matching per-rarity property from a CardProperties.CardRarity value.
 */
using System.Collections.Generic;
using MELROREN.Controller;
using UnityEngine;
using MELROREN.CardPacks;
using System;

namespace MELROREN.Properties {
    /// <summary>
    /// The hidden property attributes name the list keys that have no property of their own here
    /// and are read only through the indexed getters; the last four set RequiredKey to false.
    /// </summary>
    [BalancePropertyClass("cardpack")]
    [BalanceHiddenProperty("minCoinsRewardList", typeof(List<int>))]
    [BalanceHiddenProperty("maxCoinsRewardList", typeof(List<int>))]
    [BalanceHiddenProperty("purchaseCostDiamondsList", typeof(List<int>), RequiredKey = false)]
    [BalanceHiddenProperty("uniqueCardMaxList", typeof(List<int>), RequiredKey = false)]
    [BalanceHiddenProperty("pointsList", typeof(List<int>), RequiredKey = false)]
    [BalanceHiddenProperty("coinRewardsInPack", typeof(List<int>), RequiredKey = false)]
    public class CardPackProperties : BaseProperties {

        /// <summary>
        /// The base key comes from BaseKeyFor, so any two instances built for the same pack type
        /// read the same balance entries.
        /// </summary>
        public CardPackProperties(CardPackType cardPackType) : base(BaseKeyFor(cardPackType)) {
            PackType = cardPackType;
        }

        /// <summary>
        /// The key is the enum member's name in lower case, using invariant rules so the result
        /// does not depend on the device's culture.
        /// </summary>
        public static string BaseKeyFor(CardPackType cardPackType) {
            return cardPackType.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Only this class or a subclass can reassign it; the constructor sets it once.
        /// </summary>
        public CardPackType PackType { get; protected set; }

        private const string NameKey = "name";
        [BalanceProperty("name")]
        public string Name {
            get {
                return GetProperty<string>(NameKey, string.Empty);
            }
        }

        private const string OpeningTimeHoursKey = "openingTimeHours";
        [BalanceProperty("openingTimeHours", ParseType = typeof(double), RequiredKey = false)]
        public TimeSpan OpeningTime {
            get {
                // The hours value is parsed as a double, so fractions work: 1.5 becomes a span of
                // 1 hour 30 minutes, and a missing key gives a zero span.
                return TimeSpan.FromHours(GetOptionalProperty<double>(OpeningTimeHoursKey, 0));
            }
        }

        private const string UpspeedVideoHoursKey = "upspeedVideoHours";
        [BalanceProperty("upspeedVideoHours", RequiredKey = false)]
        public float UpspeedHours {
            get {
                return GetOptionalProperty<float>(UpspeedVideoHoursKey, 0f);
            }
        }

        public float UpspeedMinutes {
            get {
                // Derived from UpspeedHours on every read, with no stored value: 0.5 hours gives
                // 30 minutes.
                return (UpspeedHours * 60);
            }
        }

        private const string MaxUpspeedCostDiamondsKey = "maxUpspeedCostDiamonds";
        [BalanceProperty("maxUpspeedCostDiamonds", RequiredKey = false)]
        public int MaxUpspeedCostDiamonds {
            get {
                return GetOptionalProperty<int>(MaxUpspeedCostDiamondsKey, 0);
            }
        }

        private const string PurchaseCostDiamondsListKey = "purchaseCostDiamondsList";
        /// <summary>
        /// Battleground numbers start at 1; a missing list or an out-of-range number gives 0.
        /// </summary>
        public int GetPurchaseCostDiamondsAt(int battlegroundNumber) {
            return GetOptionalPropertyAt<int>(battlegroundNumber, PurchaseCostDiamondsListKey, 0);
        }

        public bool IsAvailable {
            get {
                // Only the price at battleground 1 is checked; a missing list, or a price of 0 or
                // less there, makes the pack unavailable.
                return GetPurchaseCostDiamondsAt(1) > 0;
            }
        }

        private const string CoinRewardsInPackKey = "coinRewardsInPack";
        /// <summary>
        /// This and the next three getters share GetOptionalPropertyAt, so each returns 0 when its
        /// list is missing or too short for the battleground.
        /// </summary>
        public int GetCoinsRewardsInPack(int battlegroundNumber) {
            return GetOptionalPropertyAt(battlegroundNumber, CoinRewardsInPackKey, 0);
        }

        private const string MinCoinsRewardListKey = "minCoinsRewardList";
        public int GetMinCoinsRewardAt(int battlegroundNumber) {
            return GetOptionalPropertyAt(battlegroundNumber, MinCoinsRewardListKey, 0);
        }

        private const string MaxCoinsRewardsListKey = "maxCoinsRewardList";
        public int GetMaxCoinsRewardAt(int battlegroundNumber) {
            return GetOptionalPropertyAt<int>(battlegroundNumber, MaxCoinsRewardsListKey, 0);
        }

        private const string MinDiamondsRewardKey = "minDiamondsReward";
        /// <summary>
        /// Marked required, yet the getter still passes 0 as a fallback to GetProperty.
        /// </summary>
        [BalanceProperty("minDiamondsReward", RequiredKey = true)]
        public int MinDiamondsReward {
            get {
                return GetProperty<int>(MinDiamondsRewardKey, 0);
            }
        }

        private const string MaxDiamondsRewardKey = "maxDiamondsReward";
        [BalanceProperty("maxDiamondsReward", RequiredKey = true)]
        public int MaxDiamondsReward {
            get {
                return GetProperty<int>(MaxDiamondsRewardKey, 0);
            }
        }

        private const string UniqueCardMaxListKey = "uniqueCardMaxList";
        public int GetUniqueCardMaxAt(int battlegroundNumber) {
            return GetOptionalPropertyAt<int>(battlegroundNumber, UniqueCardMaxListKey, 0);
        }

        private const string PointsListKey = "pointsList";
        public int GetPointsAt(int battlegroundNumber) {
            return GetOptionalPropertyAt<int>(battlegroundNumber, PointsListKey, 0);
        }

        private const string RewardChanceKey = "rewardChance";
        [BalanceProperty("rewardChance", RequiredKey = true)]
        public int RewardChance {
            get {
                return GetProperty<int>(RewardChanceKey, 0);
            }
        }

        /// <summary>
        /// A rarity value outside the four named members matches no case and gives 0.
        /// </summary>
        public int Cost(CardProperties.CardRarity rarity) {
            switch (rarity) {
                case CardProperties.CardRarity.Common:
                    return CommonCost;
                case CardProperties.CardRarity.Rare:
                    return RareCost;
				case CardProperties.CardRarity.Epic:
					return EpicCost;
				case CardProperties.CardRarity.Legendary:
					return LegendaryCost;
            }

            return 0;
        }

        private const string CommonCostKey = "commonCost";
        [BalanceProperty("commonCost", RequiredKey = false)]
        public int CommonCost {
            get {
                // The cost, chance and max-amount keys are all marked optional and read with a
                // fallback of 0.
                return GetProperty<int>(CommonCostKey, 0);
            }
        }

        private const string RareCostKey = "rareCost";
        [BalanceProperty("rareCost", RequiredKey = false)]
        public int RareCost {
            get {
                return GetProperty<int>(RareCostKey, 0);
            }
        }

		private const string EpicCostKey = "epicCost";
        [BalanceProperty("epicCost", RequiredKey = false)]
		public int EpicCost {
			get {
				return GetProperty<int>(EpicCostKey, 0);
			}
		}

		private const string LegendaryCostKey = "legendaryCost";
        [BalanceProperty("legendaryCost", RequiredKey = false)]
		public int LegendaryCost {
			get {
				return GetProperty<int>(LegendaryCostKey, 0);
			}
		}

        private const string CommonChanceKey = "commonChance";
        [BalanceProperty("commonChance", RequiredKey = false)]
        public int CommonChance {
            get {
                return GetProperty<int>(CommonChanceKey, 0);
            }
        }

        private const string RareChanceKey = "rareChance";
        [BalanceProperty("rareChance", RequiredKey = false)]
        public int RareChance {
            get {
                return GetProperty<int>(RareChanceKey, 0);
            }
        }

        private const string EpicChanceKey = "epicChance";
        [BalanceProperty("epicChance", RequiredKey = false)]
        public int EpicChance {
            get {
                return GetProperty<int>(EpicChanceKey, 0);
            }
        }

        private const string LegendaryChanceKey = "legendaryChance";
        [BalanceProperty("legendaryChance", RequiredKey = false)]
        public int LegendaryChance {
            get {
                return GetProperty<int>(LegendaryChanceKey, 0);
            }
        }

        /// <summary>
        /// Same dispatch as Cost, over the chance properties; an unmatched rarity gives 0.
        /// </summary>
        public int Chance(CardProperties.CardRarity rarity) {
            switch (rarity) {
                case CardProperties.CardRarity.Common:
                    return CommonChance;
                case CardProperties.CardRarity.Rare:
                    return RareChance;
                case CardProperties.CardRarity.Epic:
                    return EpicChance;
                case CardProperties.CardRarity.Legendary:
                    return LegendaryChance;
            }

            return 0;
        }

        /// <summary>
        /// Same dispatch again, over the per-rarity maximum amounts; an unmatched rarity gives 0.
        /// </summary>
        public int MaxAmount(CardProperties.CardRarity rarity) {
            switch (rarity) {
                case CardProperties.CardRarity.Common:
                    return CommonMaxAmount;
                case CardProperties.CardRarity.Rare:
                    return RareMaxAmount;
                case CardProperties.CardRarity.Epic:
                    return EpicMaxAmount;
                case CardProperties.CardRarity.Legendary:
                    return LegendaryMaxAmount;
            }

            return 0;
        }

        private const string CommonMaxAmountKey = "commonMaxAmount";
        [BalanceProperty("commonMaxAmount", RequiredKey = false)]
        public int CommonMaxAmount {
            get {
                return GetProperty<int>(CommonMaxAmountKey, 0);
            }
        }

        private const string RareMaxAmountKey = "rareMaxAmount";
        [BalanceProperty("rareMaxAmount", RequiredKey = false)]
        public int RareMaxAmount {
            get {
                return GetProperty<int>(RareMaxAmountKey, 0);
            }
        }

        private const string EpicMaxAmountKey = "epicMaxAmount";
        [BalanceProperty("epicMaxAmount", RequiredKey = false)]
        public int EpicMaxAmount {
            get {
                return GetProperty<int>(EpicMaxAmountKey, 0);
            }
        }

        private const string LegendaryMaxAmountKey = "legendaryMaxAmount";
        [BalanceProperty("legendaryMaxAmount", RequiredKey = false)]
        public int LegendaryMaxAmount {
            get {
                return GetProperty<int>(LegendaryMaxAmountKey, 0);
            }
        }

        /// <summary>
        /// Reads the list under key and returns the entry for a 1-based battleground number, or
        /// defaultValue when it can't.
        /// </summary>
        protected T GetOptionalPropertyAt<T>(int battlegroundNumber, string key, T defaultValue) {
            // A missing key returns the fallback quietly, with no log, which is what makes the
            // hidden list keys optional.
            if (!HasProperty(key)) {
                return defaultValue;
            }

            List<T> values = GetProperty<List<T>>(key, new List<T>());
            // Out-of-range numbers are logged as errors and return the fallback; with a list of 3
            // entries, battleground 0 or 4 both end here.
            if (battlegroundNumber < 1 || battlegroundNumber > values.Count) {
                Debug.LogErrorFormat("Can't get {0} of card pack {1} at battleground {2}: it is not in the range [1..{3}].", key, BaseKey, battlegroundNumber, values.Count);
                return defaultValue;
            }

            // The number is shifted to a 0-based index: with the list [10, 20, 30], battleground 3
            // reads index 2 and returns 30.
            return values[battlegroundNumber - 1];
        }

        private const string ShopBattlegroundOffsetKey = "shopBattlegroundOffset";
        [BalanceProperty("shopBattlegroundOffset", RequiredKey = false)]
        public int ShopBattlegroundOffset {
            get {
                // Optional value with a fallback of 0; nothing in this class applies it to the
                // battleground numbers taken by the indexed getters.
                return GetOptionalProperty<int>(ShopBattlegroundOffsetKey, 0);
            }
        }
    }
}
