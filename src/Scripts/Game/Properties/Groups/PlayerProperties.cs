/*
 * Reads the player balance group: starting currency, the default deck, and two per-level tables
 * for XP needed and player health. Both tables store level 1 at list index 0. MaxLevel takes the
 * shorter table length, and the two level getters turn a one-based level into a list index after
 * range checks.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("player", true)]
    public class PlayerProperties : BaseProperties
    {
        private const string BaseKeyKey = "player";
        private const string StartAmountCoinsKey = "startAmountCoins";
        private const string StartAmountDiamondsKey = "startAmountDiamonds";
        private const string DefaultDeckKey = "defaultDeck";
        private const string XpNeededKey = "xpNeeded";
        private const string PlayerHealthKey = "playerHealth";

        public PlayerProperties() : base("player")
        {
        }

        /// <summary>
        /// Uses the shorter of the two tables so that every level up to it has both values. For
        /// example, 10 XP entries and 12 health entries give 10, with a warning.
        /// </summary>
        public int MaxLevel
        {
            get
            {
                List<int> playerXp = PlayerXp;
                List<float> playerHealth = PlayerHealth;
                if (playerXp.Count != playerHealth.Count)
                {
                    Debug.LogWarningFormat(
                        "The lengths of properties xpNeeded ({0}) and playerHealth ({1}) don't match. I'll assume the shortest length as the max level.",
                        playerXp.Count, playerHealth.Count);
                }

                return playerXp.Count < playerHealth.Count ? playerXp.Count : playerHealth.Count;
            }
        }

        [BalanceProperty("startAmountCoins")]
        public long StartCoins
        {
            get { return GetProperty(StartAmountCoinsKey, 250L); }
        }

        [BalanceProperty("startAmountDiamonds")]
        public long StartDiamonds
        {
            get { return GetProperty(StartAmountDiamondsKey, 250L); }
        }

        [BalanceProperty("defaultDeck")]
        public List<string> DefaultDeckCardNames
        {
            get { return GetProperty(DefaultDeckKey, new List<string>()); }
        }

        [BalanceProperty("playerHealth")]
        public List<float> PlayerHealth
        {
            get { return GetProperty(PlayerHealthKey, new List<float>()); }
        }

        [BalanceProperty("xpNeeded")]
        public List<int> PlayerXp
        {
            get { return GetProperty(XpNeededKey, new List<int>()); }
        }

        /// <summary>
        /// The level is one-based; a level of 0 or below logs an error and returns -1. A level
        /// above the table is clamped to the last entry, so level 15 with 12 entries returns the
        /// value at index 11.
        /// </summary>
        public float GetPlayerHealthAtLevel(int level)
        {
            if (level <= 0)
            {
                Debug.LogErrorFormat("level should be >= 1, but was {0}", level);
                return -1.0f;
            }

            List<float> playerHealth = PlayerHealth;
            if (level > playerHealth.Count)
            {
                Debug.LogWarningFormat(
                    "Trying to get player health for level {0}, but the properties only define levels up to {1}. Using the value for level {1}.",
                    level, playerHealth.Count);
                level = playerHealth.Count;
            }

            return playerHealth[level - 1];
        }

        /// <summary>
        /// Unlike health, a level past the table is not clamped: it logs an error and returns -1,
        /// the same as a level below 1. Level 3 reads index 2.
        /// </summary>
        public int GetXPNeededForLevel(int level)
        {
            if (level < 1)
            {
                Debug.LogErrorFormat("level should be >= 1, but was {0}", level);
                return -1;
            }

            List<int> playerXp = PlayerXp;
            if (playerXp.Count < level)
            {
                Debug.LogErrorFormat(
                    "Trying to get xpNeeded for level {0}, but the properties only define levels up to {1}.", level,
                    playerXp.Count);
                return -1;
            }

            return playerXp[level - 1];
        }
    }
}
