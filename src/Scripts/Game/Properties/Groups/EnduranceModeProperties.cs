/*
 * Reads the endurance mode balance group as a tree: difficulty levels hold tiers, and tiers hold
 * bots, addressed by dotted keys such as level1.tier2.bot3.cards. Public methods take zero-based
 * indices, and the private key builders add one to each before formatting. Bot lookups first pass
 * ValidateBotLookup, which checks the tier against TierCount and the bot against the tier's
 * botCount, so out-of-range indices log an error and yield an empty result or 0.
 * GetDifficultyForCollectionProgress picks the hardest difficulty that a collection size unlocks.
 */
namespace MELROREN.Properties
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using MELROREN.CardPacks;
    using UnityEngine;

    [BalancePropertyClass("endurance", true)]
    public class EnduranceModeProperties : BaseProperties
    {
        private const string BaseKeyKey = "endurance";
        private const string UnlockLevelKey = "unlockLevel";
        private const string DurationInHoursKey = "durationInHours";
        private const string LevelCountKey = "levelCount";
        private const string RerollCostDiamondsKey = "rerollCostDiamonds";

        public EnduranceModeProperties() : base("endurance")
        {
        }

        /// <summary>
        /// Builds a fresh instance and scans difficulties from LevelCount - 1 down to 0, returning
        /// the first whose card requirement is met. With three levels requiring 0, 20 and 50 cards,
        /// 40 unlocked cards fail index 2 and pass index 1, so the result is 1. It returns 0 when
        /// LevelCount is 0 or no level qualifies.
        /// </summary>
        public static int GetDifficultyForCollectionProgress(int cardsUnlockedCount)
        {
            var properties = new EnduranceModeProperties();
            int count = properties.LevelCount;

            // We iterate over the indices downward, because the level descriptions are stored from easiest to hardest.
            // Traversing the list backwards essentially always will find the hardest level that is unlocked.
            for (int i = count - 1; i >= 0; i--)
            {
                if (properties.IsAvailable(i, cardsUnlockedCount))
                {
                    return i;
                }
            }
            return 0;
        }

        [BalanceProperty("rerollCostDiamonds")]
        public int RerollCostDiamonds
        {
            get { return GetProperty(RerollCostDiamondsKey, 0); }
        }

        [BalanceProperty("levelCount")]
        public int LevelCount
        {
            get { return GetProperty(LevelCountKey, 0); }
        }

        /// <summary>
        /// The value is stored as a float number of hours and converted here, so 1.5 becomes 1 hour
        /// 30 minutes; 12 hours is the default.
        /// </summary>
        [BalanceProperty("durationInHours", ParseType = typeof(float))]
        public TimeSpan DurationInHours
        {
            get { return TimeSpan.FromHours(GetProperty(DurationInHoursKey, 12.0f)); }
        }

        [BalanceProperty("unlockLevel")]
        public int EnduranceUnlockLevel
        {
            get { return GetProperty(UnlockLevelKey, 1); }
        }

        /// <summary>
        /// True once the given player level reaches the unlock level, so with unlockLevel 5, level
        /// 5 and above qualify.
        /// </summary>
        public bool IsUnlocked(int level)
        {
            return EnduranceUnlockLevel <= level;
        }

        /// <summary>
        /// Reads levelN.tierCount for the difficulty, with 1 as the default. ValidateTierLookup and
        /// GetBotCountFor use this count as the exclusive upper bound for tier indices.
        /// </summary>
        public int TierCount(int difficultyIndex)
        {
            string key = GetKeyForLevel(difficultyIndex, "tierCount");
            return GetProperty(key, 1);
        }

        /// <summary>
        /// A difficulty whose cardsRequiredForUnlock is 0, the default, counts as available for any
        /// non-negative card count.
        /// </summary>
        public bool IsAvailable(int difficultyIndex, int cardsUnlockedCount)
        {
            string unlockNeededKey = GetKeyForLevel(difficultyIndex, "cardsRequiredForUnlock");
            return cardsUnlockedCount >= GetProperty(unlockNeededKey, 0);
        }

        public int GetResetCostDiamonds(int difficultyIndex, int tierIndex)
        {
            string key = GetKeyForTier(difficultyIndex, tierIndex, "resetCostDiamonds");
            return GetProperty(key, 0);
        }

        /// <summary>
        /// Performs the same range checks as ValidateTierLookup, with its own messages, before
        /// reading botCount. An out-of-range tier gives 0.
        /// </summary>
        public int GetBotCountFor(int difficultyIndex, int tierIndex)
        {
            int tierCount = TierCount(difficultyIndex);
            if (tierIndex >= tierCount)
            {
                Debug.LogErrorFormat("Trying to get bot count for non-existing tier {0}. The maximum tier has index {1}.",
                    tierIndex, tierCount);
                return 0;
            }

            if (tierIndex < 0)
            {
                Debug.LogErrorFormat("Index out of range ({0}).", tierIndex);
                return 0;
            }

            return GetBotCountForInternal(difficultyIndex, tierIndex);
        }

        /// <summary>
        /// Returns the bot's cards as name and number pairs parsed from entries such as abc:3.
        /// Invalid indices give an empty list.
        /// </summary>
        public List<KeyValuePair<string, int>> GetBotCards(int difficultyIndex, int tierIndex, int botIndex)
        {
            if (!ValidateBotLookup(difficultyIndex, tierIndex, botIndex))
            {
                return new List<KeyValuePair<string, int>>();
            }

            string key = GetKeyForBot(difficultyIndex, tierIndex, botIndex, "cards");
            return GetPropertyStringIntPairs(key, new List<KeyValuePair<string, int>>());
        }

        public int GetBotLevel(int difficultyIndex, int tierIndex, int botIndex)
        {
            if (!ValidateBotLookup(difficultyIndex, tierIndex, botIndex))
            {
                return 0;
            }

            string key = GetKeyForBot(difficultyIndex, tierIndex, botIndex, "level");
            return GetProperty(key, 0);
        }

        /// <summary>
        /// Each stored name is parsed case-insensitively into a CardPackType. Enum.Parse throws for
        /// a name that matches no member, so one bad entry fails the whole call. No index
        /// validation is done here.
        /// </summary>
        public CardPackType[] GetPackRewardsForTier(int difficultyIndex, int tierIndex)
        {
            string key = GetKeyForTier(difficultyIndex, tierIndex, "reward");
            List<string> rewardsAsString = GetProperty(key, new List<string>());

            int count = rewardsAsString.Count;
            var result = new CardPackType[count];
            for (int i = 0; i < count; ++i)
            {
                result[i] = (CardPackType) Enum.Parse(typeof (CardPackType), rewardsAsString[i], true);
            }

            return result;
        }

        /// <summary>
        /// Checks the tier range first, because the bot count read afterwards comes from that
        /// tier's key.
        /// </summary>
        private bool ValidateBotLookup(int difficultyIndex, int tierIndex, int botIndex)
        {
            if (!ValidateTierLookup(difficultyIndex, tierIndex))
            {
                return false;
            }

            if (botIndex < 0)
            {
                Debug.LogErrorFormat(
                    "Trying to get non-existing bot {0} for tier {1}. The minimum bot has index 0.", botIndex, tierIndex);
                return false;
            }

            int count = GetBotCountForInternal(difficultyIndex, tierIndex);
            if (botIndex >= count)
            {
                Debug.LogErrorFormat(
                    "Trying to get non-existing bot {0} for tier {1}. The bot count is {2}.", botIndex, tierIndex, count);
                return false;
            }

            return true;
        }

        private bool ValidateTierLookup(int difficultyIndex, int tierIndex)
        {
            int tierCount = TierCount(difficultyIndex);
            if (tierIndex >= tierCount)
            {
                Debug.LogErrorFormat(
                    "Trying to get non-existing tier {0}. The tier count is {1}.", tierIndex, tierCount);
                return false;
            }

            if (tierIndex < 0)
            {
                Debug.LogErrorFormat(
                    "Trying to get non-existing tier {0}. The minimum tier has index 0.", tierIndex);
                return false;
            }

            return true;
        }

        private int GetBotCountForInternal(int difficultyIndex, int tierIndex)
        {
            string key = GetKeyForTier(difficultyIndex, tierIndex, "botCount");
            return GetProperty(key, 0);
        }

        /// <summary>
        /// Splits each entry at ':' and parses the right side as an int, so abc:3 yields (abc, 3).
        /// Empty pieces are dropped, so abc::3 still passes. An entry like abc:3:4, or one with a
        /// non-integer right side, is logged and makes the whole method return defaultValue,
        /// discarding any pairs parsed so far.
        /// </summary>
        private List<KeyValuePair<string, int>> GetPropertyStringIntPairs(string key,
            List<KeyValuePair<string, int>> defaultValue)
        {
            List<string> stringPairs = GetProperty(key, new List<string>());

            var result = new List<KeyValuePair<string, int>>(stringPairs.Count);
            for (int i = 0, count = stringPairs.Count; i < count; i++)
            {
                string[] splitString = stringPairs[i].Split(new[] {':'},
                    StringSplitOptions.RemoveEmptyEntries);
                if (splitString.Length != 2)
                {
                    Debug.LogErrorFormat("Found an invalid string/int pair: {0} at key {1}.", stringPairs[i], key);
                    return defaultValue;
                }

                string stringFromPair = splitString[0];
                int intFromPair;
                if (!int.TryParse(splitString[1], out intFromPair))
                {
                    Debug.LogErrorFormat("Found an invalid string/int pair: {0} at key {1}. The rhs value is not an int.",
                        stringPairs[i], key);
                    return defaultValue;
                }

                result.Add(new KeyValuePair<string, int>(stringFromPair, intFromPair));
            }

            return result;
        }

        private string GetKeyForTier(int difficultyIndex, int tierIndex, string suffix)
        {
            // Formats one-based numbers, so difficulty 0, tier 2 and suffix botCount give
            // level1.tier3.botCount.
            return string.Format("level{0}.tier{1}.{2}", difficultyIndex + 1, tierIndex + 1, suffix);
        }

        private string GetKeyForLevel(int difficultyIndex, string suffix)
        {
            return string.Format("level{0}.{1}", difficultyIndex + 1, suffix);
        }

        private string GetKeyForBot(int difficultyLevel, int tierIndex, int botIndex, string suffix)
        {
            // Difficulty 1, tier 0, bot 2 and suffix cards give level2.tier1.bot3.cards.
            return string.Format("level{0}.tier{1}.bot{2}.{3}", difficultyLevel + 1, tierIndex + 1, botIndex + 1, suffix);
        }
    }
}
