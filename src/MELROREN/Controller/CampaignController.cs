/*
 * Holds the campaign's territory list, loaded from and saved to a storage dictionary under a
 * single key. If storage holds no territories, the list is built from CampaignProperties with the
 * first territory unlocked. The same build runs when properties are set later and the list is
 * still empty. Lookups find territories and checkpoints by index, the highest unlocked territory
 * and the last won checkpoint, and progress changes are passed on through an event. Delete drops
 * the properties subscription taken in the constructor.
 */
using System.Collections.Generic;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Utilities;
using UnityEngine;
using StorageHelpers;


namespace MELROREN.Controller
{
/// <summary>
/// Controller drives campaign from world map.
/// Handles campaign data
/// </summary>
public class CampaignController : IController
{

    private const string TerritoriesKey = "Territories";


    /// <summary>
    /// Carries two ints, battleground number then arena number, as passed to NotifyProgressChanged.
    /// </summary>
    public event System.Action<int, int> CampaignProgressChangedEvent;


    public CampaignController (Dictionary<string, object> storage)
	{
        Deserialize(storage); 

        // With nothing stored, default territories are built from properties straight away.
        if (Territories.Count == 0)
        {
            InitCampaignData();
        }

        // If the list is still empty when properties are set, the handler builds the defaults
        // then.
        RootController.Instance.PropertiesManager.PropertiesSetEvent += OnPropertiesChanged; 
	}


    public List<TerritoryData> Territories { get; private set; }


    public TerritoryData GetTerritory(int territory)
    {
        // Indexes at or past the end log an error and return null.
        if (territory >= Territories.Count)
        {
            Debug.LogErrorFormat("{0} is not a valid territory index.", territory);
            return null;
        }
        return Territories[territory];
    }

    public CheckpointData GetCheckpoint(int territory, int checkpoint)
    {
        return GetTerritory(territory).GetCheckpoint(checkpoint);
    }


    public void Delete()
    {
        RootController.Instance.PropertiesManager.PropertiesSetEvent -= OnPropertiesChanged;
    }


    void Deserialize(Dictionary<string, object> storage)
    {
        Territories = SubListDictionary<TerritoryData>.FromStorage(storage, TerritoriesKey);
    }


    public Dictionary<string, object> Serialize ()
    {
        var storage = new Dictionary<string, object>();
        DictionaryField.Set(storage, TerritoriesKey, SubListDictionary<TerritoryData>.ToStorage(Territories));
        return storage;
    }


    /// <summary>
    /// Scans every territory and keeps the last unlocked one, so it returns the unlocked territory
    /// with the highest index even if earlier ones are locked. Returns null when none is unlocked.
    /// </summary>
    public TerritoryData GetHighestUnlockedTerritory()
    {
        int highestUnlockedIndex = -1;
        for (int i = 0; i < Territories.Count; i++) {
            if (Territories[i].IsUnlocked) {
                highestUnlockedIndex = i;
            }
        }

        if (highestUnlockedIndex < 0) {
            return null;
        }

        return Territories[highestUnlockedIndex];
    }

    /// <summary>
    /// Returns the last checkpoint, in territory then checkpoint order, that has been won at least
    /// once, or null if none has.
    /// </summary>
    public CheckpointData GetHighestWonCheckpoint()
    {
        CheckpointData highestWonCheckpoint = null;
        for (int territoryIndex = 0; territoryIndex < Territories.Count; territoryIndex++) {
            var checkpoints = Territories[territoryIndex].Checkpoints;
            for (int checkpointIndex = 0; checkpointIndex < checkpoints.Count; checkpointIndex++) {
                if (checkpoints[checkpointIndex].TimesWon > 0) {
                    highestWonCheckpoint = checkpoints[checkpointIndex];
                }
            }
        }

        return highestWonCheckpoint;
    }

    public int HighestTerritoryIndex()
    {
        // Returns -1 when there are no territories.
        return Territories.Count - 1;
    }

    public void NotifyProgressChanged(int battlegroundNumber, int arenaNumber)
    {
        EventTools.Fire(CampaignProgressChangedEvent, battlegroundNumber, arenaNumber);
    }

    private void InitCampaignData()
    {
        Territories.Clear();

        var campaignProperties = new CampaignProperties();
        // Creates one territory for each entry counted by TerritoryCount, built from its index.
        for (int i = 0; i < campaignProperties.TerritoryCount; i++)
        {
            var territory = TerritoryData.Create(campaignProperties, i);
            Territories.Add(territory);
        }
        // Only the first territory starts unlocked, and the guard leaves the list empty when
        // properties define no territories.
        if (Territories.Count > 0)
        {
            Territories[0].Unlock();
        }
    }


    private void OnPropertiesChanged()
    {
        if (Territories.Count == 0)
        {
            InitCampaignData();
        }
    }

}
}
