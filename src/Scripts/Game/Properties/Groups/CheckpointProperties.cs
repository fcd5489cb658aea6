/*
 * Describes one campaign checkpoint, read from its own balance group, whose key is built from
 * one-based territory and checkpoint numbers. The getters return the opponent setup (levels,
 * cards, card levels and energy gain), the rewards and the victory points, and each rereads its
 * property on access. The first-victory reward keys are optional, so HasFirstVictoryReward should
 * be checked before those getters are used. CreateFromIdentifier turns an identifier string back
 * into numbers and builds a new instance, or returns null if parsing fails.
 */
namespace MELROREN.Properties
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("checkpoint", false)]
    public class CheckpointProperties : BaseProperties
    {
        private const string TerritoryKey = "territory";
        private const string CheckpointKey = "checkpoint";
        private const string OpponentCardsLevelUpAmountKey = "opponentCardsLevelupAmount";
        private const string OpponentLevelUpAmountKey = "opponentLevelupAmount";
        private const string OpponentXpLevelKey = "opponentXpLevel";
        private const string OpponentCardsKey = "opponentCards";
        private const string OpponentCardsLevelsKey = "opponentCardsLevels";
        private const string OpponentEnergyGainPerSecondKey = "opponentEnergyGainPerSecond";
        private const string CoinRewardAmountKey = "coinRewardAmount";
        private const string FirstVictoryRewardCardKey = "firstVictoryRewardCard";
        private const string FirstVictoryRewardCoinsKey = "firstVictoryRewardCoins";
        private const string VictoryPointsKey = "victoryPoints";

        /// <summary>
        /// Takes zero-based indices and adds one to each for the key, so territory 0 with
        /// checkpoint 2 reads the group campaign_1_3.
        /// </summary>
        public CheckpointProperties(int territory, int checkpoint)
            : base(string.Format("campaign_{0}_{1}", territory + 1, checkpoint + 1))
        {
        }

        [BalanceProperty("territory")]
        public int TerritoryNumber
        {
            get { return GetProperty(TerritoryKey, -1); }
        }

        [BalanceProperty("checkpoint")]
        public int CheckpointNumber
        {
            get { return GetProperty(CheckpointKey, -1); }
        }

        [BalanceProperty("opponentCardsLevelupAmount")]
        public int OpponentCardsLevelupAmount
        {
            get { return GetProperty(OpponentCardsLevelUpAmountKey, -1); }
        }

        [BalanceProperty("opponentLevelupAmount")]
        public int OpponentLevelupAmount
        {
            get { return GetProperty(OpponentLevelUpAmountKey, 0); }
        }

        [BalanceProperty("opponentXpLevel")]
        public int OpponentXPLevel
        {
            get { return GetProperty(OpponentXpLevelKey, 1); }
        }

        [BalanceProperty("opponentCards")]
        public List<string> OpponentCards
        {
            // Null is passed as the default here, not an empty list as in other groups, so callers
            // must handle a null list.
            get { return GetProperty<List<string>>(OpponentCardsKey, null); }
        }

        [BalanceProperty("opponentCardsLevels")]
        public List<int> OpponentCardsLevels
        {
            get { return GetProperty<List<int>>(OpponentCardsLevelsKey, null); }
        }

        [BalanceProperty("opponentEnergyGainPerSecond")]
        public float OpponentEnergyGainPerSecond
        {
            get { return GetProperty(OpponentEnergyGainPerSecondKey, 0.3f); }
        }

        [BalanceProperty("coinRewardAmount")]
        public int CoinRewardAmount
        {
            get { return GetProperty(CoinRewardAmountKey, 0); }
        }

        public bool HasFirstVictoryReward
        {
            // True only when both optional keys exist. Having just the card or just the coins
            // counts as no reward, so neither getter below should be relied on by itself.
            get { return HasProperty(FirstVictoryRewardCardKey) && HasProperty(FirstVictoryRewardCoinsKey); }
        }

        [BalanceProperty("firstVictoryRewardCard", RequiredKey = false)]
        public string FirstVictoryRewardCard
        {
            get { return GetProperty(FirstVictoryRewardCardKey, string.Empty); }
        }

        [BalanceProperty("firstVictoryRewardCoins", RequiredKey = false)]
        public int FirstVictoryRewardCoins
        {
            get { return GetProperty(FirstVictoryRewardCoinsKey, 0); }
        }

        [BalanceProperty("victoryPoints")]
        public int VictoryPoints
        {
            get { return GetProperty(VictoryPointsKey, 0); }
        }

        /// <summary>
        /// Parses an identifier into territory and checkpoint numbers and creates the matching
        /// instance. It returns null, with an error logged, when either number is not an integer.
        /// </summary>
        public static CheckpointProperties CreateFromIdentifier(string identifier)
        {
            // Strip off prefix.
            identifier = identifier.Substring(11);

            // Only the first underscore splits the remainder, so 2_5 gives territory part 2 and
            // checkpoint part 5. Any later underscore stays in the checkpoint part and makes its
            // parse fail.
            int underscoreIndex = identifier.IndexOf("_", StringComparison.Ordinal);
            string territoryString = identifier.Substring(0, underscoreIndex);
            string checkpointString = identifier.Substring(underscoreIndex + 1);

            int territory = 0;
            int checkpoint = 0;

            if (!int.TryParse(territoryString, out territory))
            {
                Debug.LogErrorFormat("Can't read territory from '{0}'.", identifier);
                return null;
            }

            if (!int.TryParse(checkpointString, out checkpoint))
            {
                Debug.LogErrorFormat("Can't read checkpoint from '{0}'.", identifier);
                return null;
            }

            return new CheckpointProperties(territory, checkpoint);
        }
    }
}
