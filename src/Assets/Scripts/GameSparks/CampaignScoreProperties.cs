/*
 * Reads a server list of per-battleground victory point pairs, one for regular arenas and one for
 * boss arenas, and turns it into one property per campaign checkpoint. OnReceivedData checks the
 * list against the territory count, parses each entry into a tuple and passes the tuples to
 * MakePropertyOverrides. MakePropertyOverrides expands them into keys of the form
 * "campaign_{territory}_{checkpoint}.victoryPoints". RemoveMyProperties rebuilds the same key set
 * from the territories, so removal reaches the keys that were set. Every step reads the
 * territories from RootController.Instance.CampaignController.
 */
#region

using System.Collections.Generic;
using GameSparks.Core;
using MELROREN.Controller;
using MELROREN.Utilities;
using UnityEngine;

#endregion

namespace MELROREN.GameSparks
{
    public class CampaignScoreProperties : BaseGSProperties
    {
        #region Constants

        /// <summary>
        /// JSON keys in the server data: the outer list of battleground entries, then the arena and
        /// boss point counts inside each entry.
        /// </summary>
        private const string BattlegroundListJsonKey = @"List";
        private const string ArenaPointsJsonKey = @"PointsArena";
        private const string BossPointsJsonKey = @"PointsBoss";

        #endregion // Constants

        #region PropertiesManager

        public CampaignScoreProperties()
        {
        }

        /// <summary>
        /// Identifies this property set and is also quoted in every log message below.
        /// </summary>
        protected override string ShortCode
        {
            get { return @"BattlegroundScoreSettings"; }
        }

        /// <summary>
        /// The keys are recomputed from the current territories and checkpoints rather than
        /// remembered, so they match the keys written by OnReceivedData only while the campaign
        /// layout is unchanged.
        /// </summary>
        protected override void RemoveMyProperties()
        {
            RemoveProperties(MakeOverriddenKeysList());
        }

        /// <summary>
        /// Returns false without setting anything if the list check or any entry parse fails, so a
        /// bad list leaves no partial set of properties behind. Example: with 3 territories and a
        /// list of 5 entries, a warning is logged and only entries 0 to 2 are parsed.
        /// </summary>
        protected override bool OnReceivedData(GSData data)
        {
            List<GSData> campaignData = data.GetGSDataList(BattlegroundListJsonKey);
            if(!VerifyBattlegroundList(campaignData))
            {
                return false;
            }
            CampaignController campaignController = RootController.Instance.CampaignController;
            int battlegroundCount = campaignController.Territories.Count;
            List<Tuple<int, int>> tuples = new List<Tuple<int, int>>();
            // The loop runs to the territory count, not the list length; VerifyBattlegroundList
            // has already ensured the list is at least that long, so campaignData[i] stays in
            // range.
            for(int i = 0; i < battlegroundCount; i++)
            {
                GSData battleground = campaignData[i];
                int? campaignVictoryPointsPerArena;
                int? campaignVictoryPointsPerBoss;
                if(!TryParseBattlegroundProperties(battleground, i, out campaignVictoryPointsPerArena, out campaignVictoryPointsPerBoss))
                {
                    return false;
                }
                // Reading .Value cannot fail here because TryParseBattlegroundProperties returns
                // true only when both numbers are present; Value1 holds arena points and Value2
                // holds boss points.
                tuples.Add(new Tuple<int, int>(campaignVictoryPointsPerArena.Value, campaignVictoryPointsPerBoss.Value));
            }

            SetProperties(MakePropertyOverrides(tuples));

            return true;
        }

        #endregion // PropertiesManager

        #region Methods

        /// <summary>
        /// A null, empty or too-short list is an error. A longer list is only a warning, because
        /// the extra entries are ignored.
        /// </summary>
        private bool VerifyBattlegroundList(List<GSData> battlegrounds)
        {
            CampaignController campaignController = RootController.Instance.CampaignController;
            if(battlegrounds == null || battlegrounds.Count == 0)
            {
                Debug.LogErrorFormat("List with campaign victory points is missing in the property '{0}' from GS", ShortCode);
                return false;
            }

            if(battlegrounds.Count < campaignController.Territories.Count)
            {
                Debug.LogErrorFormat("List with campaign victory points in the property '{0}' from GS contains only {1} out of {2} battlegrounds",
                                     ShortCode,
                                     battlegrounds.Count,
                                     campaignController.Territories.Count);
                return false;
            }

            if(battlegrounds.Count > campaignController.Territories.Count)
            {
                Debug.LogWarningFormat(
                                       "List with campaign victory points in the property '{0}' from GS contains {1} battlegrounds, while only {2} are defined in the game. Will use only the first {2} from the list.",
                                       ShortCode,
                                       battlegrounds.Count,
                                       campaignController.Territories.Count);
            }

            return true;
        }

        /// <summary>
        /// Both outputs are cleared first, so every failure path leaves them null. Both fields are
        /// checked before returning, so one bad entry logs every missing key rather than just the
        /// first.
        /// </summary>
        private bool TryParseBattlegroundProperties(GSData battleground, int i, out int? pointsPerArena, out int? pointsPerBoss)
        {
            pointsPerArena = null;
            pointsPerBoss = null;

            if(battleground == null)
            {
                Debug.LogErrorFormat("List with campaign victory points contains a null reference at index {0}", i);
                return false;
            }

            pointsPerArena = battleground.GetInt(ArenaPointsJsonKey);
            pointsPerBoss = battleground.GetInt(BossPointsJsonKey);
            bool hasIncorrectProperties = false;
            if(!pointsPerArena.HasValue)
            {
                Debug.LogErrorFormat("List with campaign victory points does not contain the number of victory points for a regular arena at index {0}", i);
                hasIncorrectProperties = true;
            }

            if(!pointsPerBoss.HasValue)
            {
                Debug.LogErrorFormat("List with campaign victory points does not contain the number of victory points for a boss arena at index {0}", i);
                hasIncorrectProperties = true;
            }

            return !hasIncorrectProperties;
        }

        /// <summary>
        /// Each checkpoint gets the boss value if it is a boss checkpoint and the arena value
        /// otherwise. The tuple is picked by territoryData.Index, not by loop position. Example:
        /// tuple (10, 25) gives "10" to regular checkpoints and "25" to the boss checkpoint.
        /// </summary>
        private Dictionary<string, string> MakePropertyOverrides(List<Tuple<int, int>> battlegroundData)
        {
            CampaignController campaignController = RootController.Instance.CampaignController;
            Dictionary<string, string> overrides = new Dictionary<string, string>();
            foreach(Model.TerritoryData territoryData in campaignController.Territories)
            {
                Tuple<int, int> bgData = battlegroundData[territoryData.Index];
                foreach(Model.CheckpointData checkpoint in territoryData.Checkpoints)
                {
                    string key = MakeKey(territoryData.Number, checkpoint.CheckpointNumber);
                    // Concatenating with string.Empty converts the chosen int to its string form,
                    // because the property store takes strings.
                    overrides[key] = string.Empty + (checkpoint.IsBossCheckpoint() ? bgData.Value2 : bgData.Value1);
                }
            }

            return overrides;
        }

        private List<string> MakeOverriddenKeysList()
        {
            CampaignController campaignController = RootController.Instance.CampaignController;
            List<string> list = new List<string>();
            foreach(Model.TerritoryData territoryData in campaignController.Territories)
            {
                foreach(Model.CheckpointData checkpoint in territoryData.Checkpoints)
                {
                    list.Add(MakeKey(territoryData.Number, checkpoint.CheckpointNumber));
                }
            }

            return list;
        }

        /// <summary>
        /// Example: MakeKey(2, 3) yields "campaign_2_3.victoryPoints". The key uses the territory
        /// Number, while the tuple lookup above uses its Index.
        /// </summary>
        private string MakeKey(int battlegroundNumber, int arenaNumber) { return string.Format("campaign_{0}_{1}.victoryPoints", battlegroundNumber, arenaNumber); }

        #endregion // Methods
    }
}
