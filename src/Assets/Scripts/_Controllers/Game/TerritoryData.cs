/*
 * Holds one campaign territory's checkpoints and unlock flag and stores them as a dictionary.
 * Create numbers each checkpoint both within the territory and across the campaign.
 * IncreaseProgress unlocks the next territory once the last checkpoint has a win, then reports
 * progress to the campaign controller.
 */
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;

namespace MELROREN.Model
{
    /// <summary>
    /// A territory (battleground) of the campaign: its checkpoints, whether it is unlocked and how far the player got in it.
    /// </summary>
    public class TerritoryData : StorageHelpers.IDictionaryStored
    {
        private const string IndexKey = "Index";
        private const string IsUnlockedKey = "IsUnlocked";
        private const string CheckpointsKey = "Checkpoints";

        public TerritoryData()
        {
            Checkpoints = new List<CheckpointData>();
        }

        public int Index { get; private set; }
        /// <summary>
        /// One-based for display: index 0 is territory 1.
        /// </summary>
        public int Number { get { return Index + 1; } }
        public bool IsUnlocked { get; private set; }
        public List<CheckpointData> Checkpoints { get; private set; }

        /// <summary>The index of the checkpoint to beat next: the first one never won, or the boss once all are won.</summary>
        public int CurrentCheckpoint
        {
            get
            {
                // FindIndex gives -1 when every checkpoint has a win, which falls back to the last
                // one; with an empty list the result is -1 as well.
                int index = Checkpoints.FindIndex(checkpoint => checkpoint.TimesWon == 0);
                return index < 0 ? Checkpoints.Count - 1 : index;
            }
        }

        public static TerritoryData Create(CampaignProperties properties, int index)
        {
            var territory = new TerritoryData();
            territory.Index = index;

            // Sum of the checkpoint counts of all territories before this one: counts 5 and 4 give
            // 9, so checkpoint 2 here gets global index 11.
            int globalIndex = 0;
            for (int i = 0; i < index; i++)
            {
                globalIndex += properties.GetCheckpointCountInTerritory(i);
            }

            for (int i = 0, count = properties.GetCheckpointCountInTerritory(index); i < count; i++)
            {
                territory.Checkpoints.Add(new CheckpointData(index, i, globalIndex + i));
            }

            return territory;
        }

        public CheckpointData GetCheckpoint(int checkpoint)
        {
            return Checkpoints[checkpoint];
        }

        public void Unlock()
        {
            IsUnlocked = true;
        }

        /// <summary>Called when one of its checkpoints was won: once its boss is beaten, the next territory unlocks.</summary>
        public void IncreaseProgress()
        {
            CampaignController campaign = RootController.Instance.CampaignController;
            // The last checkpoint must have a win, and this must not be the highest territory, so
            // that the lookup of Index + 1 exists.
            if (Checkpoints[Checkpoints.Count - 1].TimesWon > 0 && Index < campaign.HighestTerritoryIndex())
            {
                campaign.GetTerritory(Index + 1).Unlock();
            }

            // Both values go out one-based.
            campaign.NotifyProgressChanged(Number, CurrentCheckpoint + 1);
        }

        public void Deserialize(Dictionary<string, object> storage)
        {
            Checkpoints = StorageHelpers.SubListDictionary<CheckpointData>.FromStorage(storage, CheckpointsKey);
            // Without the Index key, the first checkpoint's territory index is used, or -1 when
            // there are none; that is why the list is read first.
            Index = StorageHelpers.DictionaryField.Get(storage, Checkpoints.Count > 0 ? Checkpoints[0].TerritoryIndex : -1, IndexKey);
            IsUnlocked = StorageHelpers.DictionaryField.Get(storage, false, IsUnlockedKey);
        }

        public Dictionary<string, object> Serialize()
        {
            var storage = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(storage, IndexKey, Index);
            StorageHelpers.DictionaryField.Set(storage, IsUnlockedKey, IsUnlocked);
            StorageHelpers.DictionaryField.Set(storage, CheckpointsKey, StorageHelpers.SubListDictionary<CheckpointData>.ToStorage(Checkpoints));
            return storage;
        }
    }
}
