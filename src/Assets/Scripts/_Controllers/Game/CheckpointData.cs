/*
 * Holds the saved state of one campaign checkpoint: its territory, local and global indices, how
 * often the player won and lost there, and whether a goody is waiting to be claimed. An instance
 * comes either from the three-argument constructor or from the parameterless one followed by
 * Deserialize. Deserialize reads each field from a key-value dictionary and keeps that dictionary
 * so Serialize can write the fields back into it. Battle results, boss checks and unlock checks
 * reach the owning territory through the campaign controller on the root controller.
 */
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;

namespace MELROREN.Model
{
    public class CheckpointData : StorageHelpers.IDictionaryStored
    {
        public bool HasGoody { get; private set; }

        public int TerritoryIndex { get; private set; }
        public int CheckpointIndex { get; private set; }
        public int GlobalCheckpointIndex { get; private set; }

        /// <summary>
        /// Both numbers come from the CheckpointProperties built from the two indices, so they
        /// follow whatever Properties holds after construction or Deserialize.
        /// </summary>
        public int TerritoryNumber { get { return Properties.TerritoryNumber; } }
        public int CheckpointNumber { get { return Properties.CheckpointNumber; } }

        public int TimesWon { get; private set; }
        public int TimesLost { get; private set; }
        
        public CheckpointProperties Properties { get { return _properties; } }

        private const string TerritoryIndexKey = "TerritoryIndex";
        private const string CheckpointIndexKey = "CheckpointIndex";
        private const string GlobalCheckpointIndexKey = "GlobalCheckpointIndex";
        /// <summary>
        /// The saved key is TimesBeaten, not TimesWon; changing this string would make existing
        /// saves load TimesWon as 0.
        /// </summary>
        private const string TimesWonKey = "TimesBeaten";
        private const string TimesLostKey = "TimesLost";
        private const string HasGoodyKey = "HasGoody";

        /// <summary>
        /// Serialize writes into and returns this dictionary; the three-argument constructor or
        /// Deserialize sets it, so one of them must run before Serialize.
        /// </summary>
        private Dictionary<string, object> _storage;
        private CheckpointProperties _properties;

        public CheckpointData() { }

        public CheckpointData(int territory, int checkpoint, int globalcheckpoint)
        {
            _storage = new Dictionary<string, object>();
            TerritoryIndex = territory;
            CheckpointIndex = checkpoint;
            GlobalCheckpointIndex = globalcheckpoint;

            _properties = new CheckpointProperties(TerritoryIndex, CheckpointIndex);
        }

        public void Deserialize(Dictionary<string, object> storage)
        {
            // Keeping the passed dictionary means keys this class does not read stay in it when
            // Serialize writes back into it.
            _storage = storage;
            // Missing indices fall back to -1 and missing counters to 0.
            TerritoryIndex = StorageHelpers.DictionaryField.Get<int>(storage, -1, TerritoryIndexKey);
            CheckpointIndex = StorageHelpers.DictionaryField.Get<int>(storage, -1, CheckpointIndexKey);
            GlobalCheckpointIndex = StorageHelpers.DictionaryField.Get<int>(storage, -1, GlobalCheckpointIndexKey);
            TimesWon = StorageHelpers.DictionaryField.Get<int>(storage, 0, TimesWonKey);
            TimesLost = StorageHelpers.DictionaryField.Get<int>(storage, 0, TimesLostKey);

            // Built after the indices are read, so it uses the loaded values rather than earlier
            // ones.
            _properties = new CheckpointProperties(TerritoryIndex, CheckpointIndex);
            HasGoody = StorageHelpers.DictionaryField.Get<bool>(storage, false, HasGoodyKey);
        }

        public Dictionary<string, object> Serialize()
        {
            StorageHelpers.DictionaryField.Set(_storage, TerritoryIndexKey, TerritoryIndex);
            StorageHelpers.DictionaryField.Set(_storage, CheckpointIndexKey, CheckpointIndex);
            StorageHelpers.DictionaryField.Set(_storage, GlobalCheckpointIndexKey, GlobalCheckpointIndex);
            StorageHelpers.DictionaryField.Set(_storage, TimesWonKey, TimesWon);
            StorageHelpers.DictionaryField.Set(_storage, TimesLostKey, TimesLost);
            StorageHelpers.DictionaryField.Set(_storage, HasGoodyKey, HasGoody);
            return _storage;
        }

        public void BattleEnded(bool playerWon)
        {
            if (playerWon)
            {
                TimesWon++;
                // Only wins advance the territory's progress; a loss just increments TimesLost.
                GetTerritory().IncreaseProgress();
            }
            else
            {
                TimesLost++;
            }
        }

        public bool IsBossCheckpoint()
        {
            TerritoryData territory = RootController.Instance.CampaignController.GetTerritory(TerritoryIndex);
            // The last checkpoint of the territory is the boss: with 5 checkpoints, index 4
            // returns true and 0 through 3 return false.
            return (territory.Checkpoints.Count - 1) == CheckpointIndex;
        }

        public bool IsInUnlockedTerritory()
        {
            int highestUnlockedTerritory = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Index;
            // Territories up to and including the highest unlocked index count, e.g. with highest
            // 2 the indices 0, 1 and 2 return true.
            return TerritoryIndex <= highestUnlockedTerritory;
        }

        public TerritoryData GetTerritory()
        {
            return RootController.Instance.CampaignController.GetTerritory(TerritoryIndex);
        }

        public bool ClaimGoody()
        {
            // Returns whether a goody was present and clears it, so a second call returns false
            // until EnableGoody runs again.
            bool hadGoody = HasGoody;
            HasGoody = false;
            return hadGoody;
        }

        public void EnableGoody()
        {
            HasGoody = true;
        }
    }
}
