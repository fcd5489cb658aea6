/*
 * Game-session controller that owns the cloud-save, tournament and tracking sub-controllers and
 * reports campaign battle results to the backend. It persists those sub-controllers, plus a queue
 * of unsent campaign wins, into one storage dictionary. The constructor deserializes from storage.
 * Initialize then subscribes to authenticator and GS events, and Delete unsubscribes and marks the
 * instance destroyed so late responses are ignored. Wins recorded while logged out are queued and
 * later sent as one batch, once GS is available and the user is logged in. Losses recorded while
 * logged out are dropped. Battle responses are checked for a deck power value, which updates the
 * player when present.
 */
using System;
using System.Collections.Generic;
using MELROREN.GameSparks;
using MELROREN.Model;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

using Debug = UnityEngine.Debug;
using StorageDict = System.Collections.Generic.Dictionary<string, object>;
using StorageField = global::StorageHelpers.DictionaryField;

namespace MELROREN.Controller
{
  public class GameSparksControllerGame : GameSparksControllerBase, IController
  {
    const string CloudSaveControllerKey = "CloudSaveController";
    const string TournamentControllerKey = "TournamentController";
    const string CampaignBattleEventsToSendKey = "CampaignBattleEventsToSend";
    const string GameSparksTrackingKey = "GameSparksTracking";
    /// <summary>
    /// Set by Delete. Response callbacks check it and return early, because a request can complete
    /// after teardown.
    /// </summary>
    bool _destroyed = false;

    public const string DeckPowerJsonKey = "DeckPower";

    public GameSparksControllerGame(GameSparksAuthenticator authenticator, StorageDict storage)
    {
      // Must be assigned before Deserialize, because the tournament and tracking controllers are
      // built with it.
      Authenticator = authenticator;
      Deserialize(storage);
    }

    public TournamentController TournamentController { get; private set; }
    public MELRORENGameSparksCloudSaveController CloudSaveController { get; private set; }
    public GameSparksTracking Tracking { get; private set; }
    /// <summary>
    /// Reflects only GS.Available, not whether the user is logged in.
    /// </summary>
    public bool HasInitializedConnection { get { return GS.Available; } }
    GameSparksAuthenticator Authenticator { get; set; }

    List<CampaignBattleWonEventData> _campaignBattleEventsToSend = new List<CampaignBattleWonEventData>();

    void Deserialize(StorageDict storage)
    {
      // Each sub-controller is given the nested dictionary stored under its own key.
      CloudSaveController = new MELRORENGameSparksCloudSaveController(StorageHelpers.SubDictionary.GetOrCreate(storage, CloudSaveControllerKey));
      TournamentController = new TournamentController(Authenticator, StorageHelpers.SubDictionary.GetOrCreate(storage, TournamentControllerKey));
      Tracking = new GameSparksTracking(Authenticator, StorageHelpers.SubDictionary.GetOrCreate(storage, GameSparksTrackingKey));

      _campaignBattleEventsToSend = StorageHelpers.SubListDictionary<CampaignBattleWonEventData>.FromStorage(storage, CampaignBattleEventsToSendKey);
    }

    public StorageDict Serialize()
    {
      var serialized = new StorageDict();

      // Writes the same four keys that Deserialize reads, so the state round-trips.
      StorageField.Set(serialized, CloudSaveControllerKey, CloudSaveController.Serialize());
      StorageField.Set(serialized, TournamentControllerKey, TournamentController.Serialize());
      StorageField.Set(serialized, CampaignBattleEventsToSendKey, StorageHelpers.SubListDictionary<CampaignBattleWonEventData>.ToStorage(_campaignBattleEventsToSend));
      StorageField.Set(serialized, GameSparksTrackingKey, Tracking.Serialize());

      return serialized;
    }

    /// <summary>
    /// Call once after construction. The flush at the end sends any queue restored from storage if
    /// the user is already online and logged in.
    /// </summary>
    public void Initialize()
    {
      TournamentController.Initialize();

      Authenticator.LoggedInEvent += OnLoggedIn;
      Authenticator.RegisteredEvent += OnRegistered;

      GS.GameSparksAuthenticated += OnAuthenticated;
      GS.GameSparksAvailable += OnAvailable;

      SendRemainingCampaignBattleEvents();
    }

    public void Delete()
    {
      _destroyed = true;
      TournamentController.Delete();
      CloudSaveController.Delete();
      Tracking.Delete();

      Authenticator.LoggedInEvent -= OnLoggedIn;
      Authenticator.RegisteredEvent -= OnRegistered;

      GS.GameSparksAuthenticated -= OnAuthenticated;
      GS.GameSparksAvailable -= OnAvailable;
    }

    public void SendCampaignBattleWonEvent(int territory, int checkpoint, BattleDeck deck)
    {
      // While logged out, wins are queued with their deck. Login, registration, authentication and
      // availability events each try to flush the queue.
      if (Authenticator.IsLoggedIn == false)
      {
        _campaignBattleEventsToSend.Add(new CampaignBattleWonEventData(territory, checkpoint, deck));
      }
      else
      {
        new LogEventRequest_CampaignBattleWon()
          .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
          .Set_battleground(territory)
          .Set_arena(checkpoint)
          .Set_deck(BattleDeckToGSData(deck))
          .SetDurable(true)
          .Send(response =>
          {
            if (_destroyed) return;

            GetDeckPowerFromResponse(response);

            LogErrors(response);
          });
      }
    }


    public void SendCampaignBattleLostEvent(int territory, int checkpoint, BattleDeck deck)
    {
      // Unlike wins, losses reported while logged out are discarded rather than queued.
      if (Authenticator.IsLoggedIn == false)
      {
        return;
      }
      else
      {
        new LogEventRequest_CampaignBattleLost()
          .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
          .Set_battleground(territory)
          .Set_arena(checkpoint)
          .Set_deck(BattleDeckToGSData(deck))
          .SetDurable(true)
          .Send(response =>
          {
            if (_destroyed) return;

            GetDeckPowerFromResponse(response);

            LogErrors(response);
          });
      }
    }

    /// <summary>
    /// Reads an integer "DeckPower" from the script data and passes it to the player. A missing key
    /// or a non-integer value only logs a warning and leaves deck power unchanged. For example,
    /// ScriptData {"DeckPower": 42} calls UpdateDeckPower(42).
    /// </summary>
    public static void GetDeckPowerFromResponse(LogEventResponse response)
    {
      GSData scriptData = response.ScriptData;
      if (scriptData != null && scriptData.ContainsKey(DeckPowerJsonKey))
      {
        var deckPower = scriptData.GetInt(DeckPowerJsonKey);
        if (deckPower.HasValue)
        {
          RootController.Instance.Player.UpdateDeckPower(deckPower.Value);
        }
        else
        {
          Debug.LogWarningFormat("{0} has no value in the response: {1}", DeckPowerJsonKey, scriptData);
        }
      }
      else
      {
        Debug.LogWarningFormat("No {0} in the response: {1}", DeckPowerJsonKey, scriptData);
      }
    }

    void OnLoggedIn()
    {
      SendRemainingCampaignBattleEvents();
    }

    void OnRegistered()
    {
      // Registration flushes queued wins first, then starts a cloud-save sync.
      SendRemainingCampaignBattleEvents();

      CloudSaveController.SynchronizeCloudSave();
    }

    void OnAuthenticated(string playerId)
    {
      SendRemainingCampaignBattleEvents();
    }

    /// <summary>
    /// The flag is ignored, because SendRemainingCampaignBattleEvents checks GS.Available itself.
    /// </summary>
    void OnAvailable(bool obj)
    {
      SendRemainingCampaignBattleEvents();
    }

    void SendRemainingCampaignBattleEvents()
    {
      // Each guard returns without touching the queue, so entries wait for a later trigger.
      if (!GS.Available)
      {
        return;
      }

      if (!Authenticator.IsLoggedIn)
      {
        return;
      }

      if (_campaignBattleEventsToSend.Count == 0)
      {
        return;
      }

      // Builds one object per queued win holding only battleground and arena. Per-win decks are
      // not included.
      var GSEvents = new List<GSData>();
      for (int i = 0; i < _campaignBattleEventsToSend.Count; ++i)
      {
        var battle = _campaignBattleEventsToSend[i];
        GSEvents.Add(new GSData()
        {
            BaseData = { { "battleground", battle.Territory }, { "arena", battle.Checkpoint } }
        });
      }

      // Only the most recent win's deck is sent. With three wins queued, the first two decks are
      // not sent.
      var lastDeck = BattleDeckToGSData(_campaignBattleEventsToSend[_campaignBattleEventsToSend.Count - 1].Deck);

      var events = new GSData()
      {
        BaseData = { { "Events", GSEvents } }
      };

      // One request carries the whole batch, with BattlesWon shaped as {"Events": [...]}.
      new LogEventRequest_CampaignBattlesWon()
           .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
           .Set_BattlesWon(events)
           .Set_deck(lastDeck)
           .SetDurable(true)
           .Send(response =>
           {
             if (_destroyed) return;

             GetDeckPowerFromResponse(response);

             LogErrors(response);
           });

      // Cleared right after Send, not in the callback, so a later trigger cannot resend the same
      // wins. Delivery then rests on the durable request.
      _campaignBattleEventsToSend.Clear();
    }

    [Serializable]
    public class CampaignBattleWonEventData : StorageHelpers.IDictionaryStored
    {
      const string TerritoryKey = "Territory";
      const string CheckpointKey = "Checkpoint";
      const string DeckKey = "BattleDeck";

      public CampaignBattleWonEventData()
      {
      }

      public CampaignBattleWonEventData(int territory, int checkpoint, BattleDeck deck)
      {
        Territory = territory;
        Checkpoint = checkpoint;
        Deck = deck;
      }

      public int Territory { get; private set; }
      public int Checkpoint { get; private set; }
      public BattleDeck Deck { get; private set; }

      public void Deserialize(StorageDict storage)
      {
        Territory = StorageField.Get<int>(storage, 1, TerritoryKey);
        Checkpoint = StorageField.Get<int>(storage, 1, CheckpointKey);
        Deck = new BattleDeck(StorageHelpers.SubListDictionary<PlayerCard>.FromStorage(storage, DeckKey));
      }

      public StorageDict Serialize()
      {
        var serialized = new StorageDict();

        StorageField.Set(serialized, TerritoryKey, Territory);
        StorageField.Set(serialized, CheckpointKey, Checkpoint);
        StorageField.Set(serialized, DeckKey, StorageHelpers.SubListDictionary<PlayerCard>.ToStorage(Deck));

        return serialized;
      }
    }
  }
}
