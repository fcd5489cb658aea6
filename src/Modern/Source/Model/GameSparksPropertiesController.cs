/*
 * Keeps a name-keyed set of GameSparks property objects (here only campaign scores), restoring
 * each from its own sub-dictionary of a storage dictionary and writing them back with Serialize.
 * On every GameSparks authentication it fetches each set. A failed set can call RetryFetch, which
 * schedules a delayed fetch with growing delay, while per-key flags stop overlapping fetches. Call
 * Delete to detach from the authentication event.
 */
using System.Collections.Generic;
using MELROREN.Controller;
using Invoker;
using GameSparks;
using GameSparks.Core;
using UnityEngine;

using StorageField = global::StorageHelpers.DictionaryField;
using StorageDict = System.Collections.Generic.Dictionary<string, object>;

namespace MELROREN.GameSparks
{
  public class GameSparksPropertiesController : GameSparksControllerBase
  {
    const string CampaignScoresKey = "CampaignScoreProperties";

    Dictionary<string, BaseGSProperties> _propertyDefinitions;
    Dictionary<string, float> _retryDelays;
    Dictionary<string, bool> _isFetchScheduled;
    Dictionary<BaseGSProperties, string> _lookup;

    public GameSparksPropertiesController(StorageDict storage)
    {
      _propertyDefinitions = new Dictionary<string, BaseGSProperties>
      {
        { CampaignScoresKey, new CampaignScoreProperties() }
      };

      _retryDelays = new Dictionary<string, float>();
      _isFetchScheduled = new Dictionary<string, bool>();
      _lookup = new Dictionary<BaseGSProperties, string>();

      Deserialize(storage);

      GS.GameSparksAuthenticated += OnGSAuthenticated;
    }

    void Deserialize(StorageDict storage)
    {
      foreach (var key in _propertyDefinitions.Keys)
      {
        var propertyDefinition = _propertyDefinitions[key];
        // Reverse map lets RetryFetch, which only receives the properties object, find its key.
        _lookup[propertyDefinition] = key;

        _retryDelays[key] = Constants.FetchPropertiesMinDelay;
        _isFetchScheduled[key] = false;
        _propertyDefinitions[key].Deserialize(StorageHelpers.SubDictionary.GetOrCreate(storage, key));
      }
    }

    public StorageDict Serialize()
    {
      var serialized = new StorageDict();
      foreach (var key in _propertyDefinitions.Keys)
      {
        StorageField.Set(serialized, key, _propertyDefinitions[key].Serialize());
      }
      return serialized;
    }

    public void Delete()
    {
      GS.GameSparksAuthenticated -= OnGSAuthenticated;
    }

    public void Fetch(string key)
    {
      // Keys must exist in the definitions, since the dictionary indexers in IsFetching throw on
      // unknown keys.
      if (IsFetching(key))
      {
        return;
      }

      // A fresh fetch restarts the retry backoff at the minimum delay.
      _retryDelays[key] = Constants.FetchPropertiesMinDelay;
      FetchInternal(key);
    }

    public void RetryFetch(BaseGSProperties properties)
    {
      // Unknown property objects, pending retries and fetches in flight are ignored.
      if (_lookup.ContainsKey(properties) == false || IsFetching(_lookup[properties]))
      {
        return;
      }

      var key = _lookup[properties];
      _isFetchScheduled[key] = true;
      CoroutineRunner.Run(ActionRoutine.InvokeAction(() =>
      {
        FetchInternal(key);
      }, _retryDelays[key]), () =>
      {
        _isFetchScheduled[key] = false;
      });

      // Raised after scheduling, so this retry waits the old delay; if the minimum were 2, retries
      // wait 2, 3, 4.5 and so on, capped at the maximum.
      _retryDelays[key] = Mathf.Min(Constants.FetchPropertiesMaxDelay, _retryDelays[key] * 1.5f);
    }

    void OnGSAuthenticated(string name)
    {
      foreach (var key in _propertyDefinitions.Keys)
      {
        Fetch(key);
      }
    }

    bool IsFetching(string key)
    {
      return _isFetchScheduled[key] || _propertyDefinitions[key].IsFetching;
    }

    void FetchInternal(string key)
    {
      _isFetchScheduled[key] = false;
      _propertyDefinitions[key].Fetch();
    }
  }
}
