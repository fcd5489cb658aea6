/*
 * Adds the checkpoints of new arenas to each territory in the Game lifecycle's campaign data and
 * renumbers the global checkpoint index across all territories. Existing checkpoints are
 * renumbered first, then the new ones are appended with zeroed results.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Model;
using System.Collections;
using System;

namespace MELROREN.Migration
{
    public class GameMigratorToVersion_3 : IMigrator
    {
        private const string CampaignDataKey = "CampaignData";
        private const string Campaign_TerritoriesKey = "Territories";
        private const string Territory_CheckpointsKey = "Checkpoints";

        private const string Checkpoint_TerritoryIndexKey = "TerritoryIndex";
        private const string Checkpoint_CheckpointIndexKey = "CheckpointIndex";
        private const string Checkpoint_GlobalCheckpointIndexKey = "GlobalCheckpointIndex";
        private const string Checkpoint_TimesWonKey = "TimesBeaten";
        private const string Checkpoint_TimesLostKey = "TimesLost";
        private const string Checkpoint_HasGoodyKey = "HasGoody";

        /// <summary>
        /// Indexed by territory position: entry i is how many checkpoints territory i gains, so the
        /// data may hold at most 15 territories.
        /// </summary>
        private static readonly List<int> CheckpointsAdded = new List<int> {0, 3, 2, 0, 4, 2, 1, 3, 4, 3, 3, 6, 3, 3, 2};


        private const string reason = "We've added several new arenas to the world map. We need to add the required number of checkpoints to their respective territories.";

        public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle)
        {
            if (lifecycle != StorageLifecycle.Game)  {
                return;
            }
            
            var campaignData = StorageHelpers.SubDictionary.Get<object>(storage, new Dictionary<string, object>(), CampaignDataKey);

            var territories = StorageHelpers.DictionaryField.Get(campaignData, new List<object>(), Campaign_TerritoriesKey);

            // Runs across territories, so global indices are unique and ascending in territory,
            // then checkpoint, order.
            int globalIndex = 0;
            for (int i = 0, iCount = territories.Count; i < iCount; ++i) {
                // Each territory and checkpoint must be stored as a string-keyed dictionary for
                // these casts to succeed.
                var territory = (Dictionary<string, object>) territories[i];
                var checkpoints = StorageHelpers.DictionaryField.Get(territory, new List<object>(), Territory_CheckpointsKey);


                for (int j = 0, jCount = checkpoints.Count; j < jCount; ++j) {
                    var checkpoint = (Dictionary<string, object>) checkpoints[j];
                    checkpoint[Checkpoint_GlobalCheckpointIndexKey] = globalIndex++;
                }

                // Example: if territory 0 has 2 checkpoints and gains 0, they get global indices 0
                // and 1; territory 1 with 3 checkpoints gets 2, 3 and 4, then gains 3 with
                // checkpoint indices 3 to 5 and global indices 5 to 7.
                for (int j = checkpoints.Count, jCount = CheckpointsAdded[i] + checkpoints.Count; j < jCount; ++j) {
                    var newCheckpoint = new Dictionary<string, object> {
                        {Checkpoint_TerritoryIndexKey, i},
                        {Checkpoint_CheckpointIndexKey, j},
                        {Checkpoint_GlobalCheckpointIndexKey, globalIndex++},
                        {Checkpoint_HasGoodyKey, false},
                        {Checkpoint_TimesLostKey, 0},
                        {Checkpoint_TimesWonKey, 0}
                    };

                    checkpoints.Add(newCheckpoint);
                }
            }

            // Stores the campaign section back on the root so the changes are saved with it.
            StorageHelpers.DictionaryField.Set(storage, CampaignDataKey, campaignData);
        }

        public IEnumerable<StorageLifecycle> ForLifecycles {
            get {
                yield return StorageLifecycle.Game;
            }
        }

        public string ReasonForMigration() {
            return reason;
        }

        public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles) {
            
        }
    }
}
