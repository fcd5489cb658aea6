/*
 * Reads card-request balance settings under the "cardRequest" key. These are two durations stored
 * in seconds and three per-rarity integer tables: request caps, donation caps and donation
 * rewards. Each table is a private list built in the order Common, Rare, Epic, Legendary. The
 * public lookups index that list by the rarity's integer value. Nothing is cached, so every read
 * calls GetProperty again and reflects the current stored values.
 */
namespace MELROREN.Properties
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    /// The twelve per-rarity keys read below appear only here, as int-typed hidden-property
    /// attributes. The two duration keys instead carry BalanceProperty on their own properties.
    /// </summary>
    [BalancePropertyClass("cardRequest", true)]
    [BalanceHiddenProperty("maxRequestsForCommon", typeof(int))]
    [BalanceHiddenProperty("maxRequestsForLegendary", typeof(int))]
    [BalanceHiddenProperty("maxRequestsForEpic", typeof(int))]
    [BalanceHiddenProperty("maxDonateForEpic", typeof(int))]
    [BalanceHiddenProperty("maxDonateForCommon", typeof(int))]
    [BalanceHiddenProperty("maxRequestsForRare", typeof(int))]
    [BalanceHiddenProperty("donateRewardForEpic", typeof(int))]
    [BalanceHiddenProperty("maxDonateForRare", typeof(int))]
    [BalanceHiddenProperty("donateRewardForCommon", typeof(int))]
    [BalanceHiddenProperty("donateRewardForRare", typeof(int))]
    [BalanceHiddenProperty("donateRewardForLegendary", typeof(int))]
    [BalanceHiddenProperty("maxDonateForLegendary", typeof(int))]
    public class CardRequestProperties : BaseProperties
    {
        private const string TimeToLiveSecondsKey = "timeToLiveSeconds";
        private const string MinTimeBetweenRequestsKey = "minTimeBetweenRequests";

        private const string MaxRequestsForCommonKey = "maxRequestsForCommon";
        private const string MaxRequestsForRareKey = "maxRequestsForRare";
        private const string MaxRequestsForEpicKey = "maxRequestsForEpic";
        private const string MaxRequestsForLegendaryKey = "maxRequestsForLegendary";

        private const string MaxDonateForCommonKey = "maxDonateForCommon";
        private const string MaxDonateForRareKey = "maxDonateForRare";
        private const string MaxDonateForEpicKey = "maxDonateForEpic";
        private const string MaxDonateForLegendaryKey = "maxDonateForLegendary";

        private const string DonateRewardForCommonKey = "donateRewardForCommon";
        private const string DonateRewardForRareKey = "donateRewardForRare";
        private const string DonateRewardForEpicKey = "donateRewardForEpic";
        private const string DonateRewardForLegendaryKey = "donateRewardForLegendary";

        /// <summary>
        /// The base key string matches the one given to the class attribute above.
        /// </summary>
        public CardRequestProperties() : base("cardRequest")
        {
        }

        /// <summary>
        /// The stored value is parsed as a long count of seconds and converted to a TimeSpan on
        /// every read. The fallback of 300L seconds becomes five minutes.
        /// </summary>
        [BalanceProperty("timeToLiveSeconds", ParseType = typeof(long))]
        public TimeSpan TimeToLive
        {
            get { return TimeSpan.FromSeconds(GetProperty(TimeToLiveSecondsKey, 300L)); }
        }

        /// <summary>
        /// Uses the same seconds-to-TimeSpan conversion and the same 300-second fallback as
        /// TimeToLive.
        /// </summary>
        [BalanceProperty("minTimeBetweenRequests", ParseType = typeof(long))]
        public TimeSpan MinTimeBetweenRequests
        {
            get { return TimeSpan.FromSeconds(GetProperty(MinTimeBetweenRequestsKey, 300L)); }
        }

        /// <summary>
        /// List position is the rarity index (0 Common, 1 Rare, 2 Epic, 3 Legendary), and each
        /// entry falls back to 0. A new list is allocated on every read.
        /// </summary>
        private List<int> MaxRequestsForRarities
        {
            get
            {
                List<int> result = new List<int>();
                result.Add(GetProperty(MaxRequestsForCommonKey, 0));
                result.Add(GetProperty(MaxRequestsForRareKey, 0));
                result.Add(GetProperty(MaxRequestsForEpicKey, 0));
                result.Add(GetProperty(MaxRequestsForLegendaryKey, 0));
                return result;
            }
        }

        /// <summary>
        /// Uses the same four-entry layout and zero fallbacks as MaxRequestsForRarities, but holds
        /// the donation caps.
        /// </summary>
        private List<int> MaxDonateForRarities
        {
            get
            {
                List<int> result = new List<int>();
                result.Add(GetProperty(MaxDonateForCommonKey, 0));
                result.Add(GetProperty(MaxDonateForRareKey, 0));
                result.Add(GetProperty(MaxDonateForEpicKey, 0));
                result.Add(GetProperty(MaxDonateForLegendaryKey, 0));
                return result;
            }
        }

        /// <summary>
        /// Uses the same four-entry layout and zero fallbacks, but holds the donation rewards.
        /// </summary>
        private List<int> RewardForRarities
        {
            get
            {
                List<int> result = new List<int>();
                result.Add(GetProperty(DonateRewardForCommonKey, 0));
                result.Add(GetProperty(DonateRewardForRareKey, 0));
                result.Add(GetProperty(DonateRewardForEpicKey, 0));
                result.Add(GetProperty(DonateRewardForLegendaryKey, 0));
                return result;
            }
        }

        public int MaxRequestForRarity(CardProperties.CardRarity rarity)
        {
            var maxForRarities = MaxRequestsForRarities;
            // The cast lines up only if CardRarity's numeric values follow the list order. For
            // example, a rarity whose value is 2 reads the Epic entry.
            int rarityInt = (int)rarity;
            // The list always holds four entries, so any value outside 0 to 3 logs an error and
            // returns -1 instead of throwing. Callers must therefore treat -1 as "no value".
            if (rarityInt < 0 || rarityInt >= maxForRarities.Count)
            {
                Debug.LogErrorFormat("Can't get maxRequestsForRarity for rarity {0} of {1}", rarity, BaseKey);
                return -1;
            }

            return maxForRarities[rarityInt];
        }

        public int MaxDonateForRarity(CardProperties.CardRarity rarity)
        {
            // Mirrors MaxRequestForRarity, including the -1 result for an out-of-range rarity.
            var maxForRarities = MaxDonateForRarities;
            int rarityInt = (int)rarity;
            if (rarityInt < 0 || rarityInt >= maxForRarities.Count)
            {
                Debug.LogErrorFormat("Can't get maxDonateForRarity for rarity {0} of {1}", rarity, BaseKey);
                return -1;
            }

            return maxForRarities[rarityInt];
        }

        public int RewardForRarity(CardProperties.CardRarity rarity)
        {
            // Uses the same index mapping and the same -1 result for out-of-range input as the two
            // lookups above.
            var rewardForRarities = RewardForRarities;
            int rarityInt = (int)rarity;
            if (rarityInt < 0 || rarityInt >= rewardForRarities.Count)
            {
                Debug.LogErrorFormat("Can't get maxDonateForRarity for rarity {0} of {1}", rarity, BaseKey);
                return -1;
            }

            return rewardForRarities[rarityInt];
        }
    }
}
