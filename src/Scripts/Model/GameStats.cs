/*
 * Tracks a player's play statistics. Counters kept here (minutes played, sessions, card packs
 * opened, coins and diamonds spent, split-test choices and per-type card pack tallies) are loaded
 * from a storage dictionary in the constructor and written back by Serialize. Battle, trophy,
 * level, currency, deck, video and campaign figures are instead read live from
 * RootController.Instance on every access. Play time is a stored total plus the span since a
 * reference time: OnApplicationPause folds that span into the total on pause and restarts it on
 * resume. ToStringStringDictionary flattens both kinds of data into one string-to-string map, with
 * dotted keys for the nested tallies.
 */
using System;
using UnityEngine;
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.CardPacks;


namespace MELROREN.Model
{
	public class GameStats : IController
	{
		/// <summary>
		/// Prefix for split-test entries in the flat map built by ToStringStringDictionary;
		/// persisted storage uses SplitTestStatsKey instead, so the two names are independent.
		/// </summary>
		const string SplitTestStatsPrefix = "splitTestChoice";
		
		// Storage keys
		const string MinutesPlayedKey = "MinutesPlayed";
		const string SlotCardPacksOpenedKey = "SlotCardPacksOpened";
		const string FreeCardPacksOpenedKey = "FreeCardPacksOpened";
		const string VictoryCardPacksOpenedKey = "VictoryCardPacksOpened";
		const string CoinsSpentKey = "CoinsSpent";
		const string DiamondsSpentKey = "DiamondsSpent";
		const string SessionsKey = "Sessions";   
		const string SplitTestStatsKey = "SplitTestStats";
		const string CardPacksUpspedKey = "CardPacksUpsped";
		const string DiamondsSpentOnCardPacksUpspedKey = "DiamondsSpentOnCardPacksUpsped";
		const string CardPacksBoughtKey = "CardPacksBought";
		const string TimesDiamondsConvertedKey = "TimesDiamondsConverted";
		/// <summary>
		/// These keys and the tournament keys below are used only by ToStringStringDictionary;
		/// their values are read live, and Serialize never writes them.
		/// </summary>
		const string BattlesWonKey = "BattlesWon";   
		const string BattlesLostKey = "BattlesLost";   
		const string ActiveBattleDeckKey = "BattleDeck";
		const string TrophiesKey = "Trophies";   
		const string LevelKey = "Level";   
		const string CoinsKey = "Coins";   
		const string DiamondsKey = "Diamonds";   
		const string TimesPlayedKey = "TimesPlayed";
		const string VideosWatchedKey = "VideosWatched";

		const string TournamentBattlesWonKey = "PvpBattlesWon";
		const string TournamentBattlesLostKey = "PvpBattlesLost";
		const string TournamentTrophiesKey = "TournamentTrophies";

		// Time
		double _minutesPlayed;
		/// <summary>
		/// Start of the current running stretch, not of the session: set at construction and reset
		/// on every resume, and only used while running is true.
		/// </summary>
		DateTime _timeAtInitialization;

		// Schedule Player Stats
		public int SlotCardPacksOpened { get; set; }
		public int FreeCardPacksOpened { get; set; }
		public int VictoryCardPacksOpened { get; set; }
		public long CoinsSpent { get; set; }
		public long DiamondsSpent { get; set; }

		// Player
		public int Sessions { get; private set; }
      
		/// <summary>
		/// These getters hold no copy; each read goes through RootController.Instance, so they
		/// always reflect the live player and are not persisted by Serialize.
		/// </summary>
		public long BattlesWon { get { return RootController.Instance.Player.BattlesWon; } }
		public long BattlesLost { get { return RootController.Instance.Player.BattlesLost; } }

		public long TournamentBattlesWon { get { return RootController.Instance.Player.TournamentBattlesWon; } }
		public long TournamentBattlesLost { get { return RootController.Instance.Player.TournamentBattlesLost; } }
		public long TournamentTrophies {
			get {
				var currentTournament = RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament;
				if(currentTournament != null && currentTournament.IsAvailable){
					return currentTournament.Trophies;
				} else {
					// A flag for backend to understand
					return -1;
				}
			}
		}

		public List<PlayerCard> BattleDeck { get { return RootController.Instance.Player.ActiveBattleDeck; } }
		public long Trophies { get { return RootController.Instance.Player.Trophies; } }
		public int Level { get { return RootController.Instance.Player.Level; } }
		public long Coins { get { return RootController.Instance.Player.Coins; } }
		public long Diamonds { get { return RootController.Instance.Player.Diamonds; } }

		public int VideosWatchedCount { get { return RootController.Instance.VideoAdController.VideosWatchedCount; } }

		/// <summary>
		/// While running, adds the minutes since _timeAtInitialization to the stored total, e.g.
		/// 120 stored plus 15 minutes since resume gives 135; while paused, returns only the stored
		/// total, which OnApplicationPause has already brought up to date.
		/// </summary>
		public double MinutesPlayed { get { return running ? _minutesPlayed + (float)(DateTime.UtcNow - _timeAtInitialization).TotalMinutes : _minutesPlayed; } }

		/// <summary>
		/// Builds a new map on each read from the campaign checkpoints, mapping a checkpoint number
		/// to (wins, losses); checkpoints never won or lost are left out.
		/// </summary>
		public Dictionary<int, KeyValuePair<int, int>> TimesPlayed { 
			get {
				CampaignController campaign = RootController.Instance.CampaignController;
				Dictionary<int, KeyValuePair<int, int>> timesPlayed = new Dictionary<int, KeyValuePair<int, int>>();

				// The counter keeps running across territories instead of restarting for each one,
				// and it is incremented before use so numbering starts at 1; with 3 checkpoints in
				// territory 0, the second checkpoint of territory 1 gets number 5.
				int checkpointIndex = 0;
				for(int territoryIndex = 0; territoryIndex < campaign.Territories.Count; ++territoryIndex) {
					for(int i = 0; i < campaign.GetTerritory(territoryIndex).Checkpoints.Count; ++i) {
						checkpointIndex++;
						int victories = campaign.GetCheckpoint(territoryIndex, i).TimesWon;
						int loses = campaign.GetCheckpoint(territoryIndex, i).TimesLost;
						if(victories + loses >= 1) {
							timesPlayed[checkpointIndex] = new KeyValuePair<int, int>(victories, loses);
						}
					}
				}

				return timesPlayed;
			}
		}

		// Split test
		public SplitTestStats SplitTestStats { get; private set; }
		
		// Card Packs
		Dictionary<string, int> CardPacksUpsped;
		/// <summary>
		/// These tallies are keyed by card pack type name, or, for TimesDiamondsConverted, by pack
		/// size as text; Deserialize creates them and only the Increase methods change them.
		/// </summary>
		Dictionary<string, int> DiamondsSpendOnCardPacksUpsped;
		Dictionary<string, int> CardPacksBought;
		Dictionary<string, int> TimesDiamondsConverted;

		// Application State
		bool running = true;

		public GameStats(Dictionary<string, object> storage)
		{
			// Taken before Deserialize so this run's play time counts from construction, because
			// running starts out true.
			_timeAtInitialization = DateTime.UtcNow;

			Deserialize(storage);

			// Incremented after Deserialize, so the loaded count rises by one on each
			// construction; Serialize then persists the raised value.
			Sessions++;
		}

		/// <summary>
		/// Counts one more upsped pack of this type, adding the key at 1 the first time the type is
		/// seen.
		/// </summary>
		public void IncreaseCardPacksUpsped(CardPackType type)
		{
			string key = type.ToString();
			if (!CardPacksUpsped.ContainsKey(key))
			{
				CardPacksUpsped.Add(key, 1);
			}
			else
			{
				CardPacksUpsped[key]++;
			}
		}
    
		/// <summary>
		/// Accumulates diamonds per pack type; the first call for a type stores the amount
		/// directly.
		/// </summary>
		public void IncreaseDiamondsSpentOnCardPacksUpsped(CardPackType type, int diamonds)
		{
			string key = type.ToString();
			if (!DiamondsSpendOnCardPacksUpsped.ContainsKey(key))
			{
				DiamondsSpendOnCardPacksUpsped.Add(key, diamonds);
			}
			else
			{
				DiamondsSpendOnCardPacksUpsped[key] += diamonds;
			}
		}

		public void IncreaseCardPacksBought(CardPackType type)
		{
			string key = type.ToString();
        
			if (!CardPacksBought.ContainsKey(key))
			{
				CardPacksBought.Add(key, 1);
			}
			else
			{
				CardPacksBought[key]++;
			}
		}

		/// <summary>
		/// The key is the pack size as text, e.g. 500 becomes "500", so each distinct size gets its
		/// own counter.
		/// </summary>
		public void IncreaseTimesDiamondsConverted(int packsize)
		{
			string key = packsize.ToString();
        
			if (!TimesDiamondsConverted.ContainsKey(key))
			{
				TimesDiamondsConverted.Add(key, 1);
			}
			else
			{
				TimesDiamondsConverted[key]++;
			}
		}

		public void Delete() {}

        void Deserialize(Dictionary<string, object> storage)
		{
			// Each field is read with a default of its own type (0.0, 0 or 0L), and each tally
			// with a new empty dictionary.
			_minutesPlayed = StorageHelpers.DictionaryField.Get(storage, 0.0, MinutesPlayedKey);
			SlotCardPacksOpened = StorageHelpers.DictionaryField.Get(storage, 0, SlotCardPacksOpenedKey);
			FreeCardPacksOpened = StorageHelpers.DictionaryField.Get(storage, 0, FreeCardPacksOpenedKey);
			VictoryCardPacksOpened = StorageHelpers.DictionaryField.Get(storage, 0, VictoryCardPacksOpenedKey);
			CoinsSpent = StorageHelpers.DictionaryField.Get(storage, 0L, CoinsSpentKey);
			DiamondsSpent = StorageHelpers.DictionaryField.Get(storage, 0L, DiamondsSpentKey);
			Sessions = StorageHelpers.DictionaryField.Get(storage, 0, SessionsKey);
			// Split-test data is fetched with GetOrCreate on the storage dictionary, unlike the
			// tallies below, and the result is passed to the SplitTestStats constructor.
			SplitTestStats = new SplitTestStats(StorageHelpers.SubDictionary.GetOrCreate(storage, SplitTestStatsKey));
			CardPacksUpsped = StorageHelpers.SubDictionary.Get(storage, new Dictionary<string, int>(), CardPacksUpspedKey);
			DiamondsSpendOnCardPacksUpsped = StorageHelpers.SubDictionary.Get(storage, new Dictionary<string, int>(), DiamondsSpentOnCardPacksUpspedKey);
			CardPacksBought = StorageHelpers.SubDictionary.Get(storage, new Dictionary<string, int>(), CardPacksBoughtKey);
			TimesDiamondsConverted = StorageHelpers.SubDictionary.Get(storage, new Dictionary<string, int>(), TimesDiamondsConvertedKey);
		}

		/// <summary>
		/// Persists only the counters and tallies kept in this class; none of the values read live
		/// from RootController.Instance are included.
		/// </summary>
		public Dictionary<string, object> Serialize()
		{
			var data = new Dictionary<string, object>();

			// Writes the live MinutesPlayed, so the saved total includes the current running
			// stretch; _minutesPlayed itself is not changed, so saving repeatedly does not count
			// the same minutes twice.
			StorageHelpers.DictionaryField.Set(data, MinutesPlayedKey, MinutesPlayed);
			StorageHelpers.DictionaryField.Set(data, SlotCardPacksOpenedKey, SlotCardPacksOpened);
			StorageHelpers.DictionaryField.Set(data, FreeCardPacksOpenedKey, FreeCardPacksOpened);
			StorageHelpers.DictionaryField.Set(data, VictoryCardPacksOpenedKey, VictoryCardPacksOpened);
			StorageHelpers.DictionaryField.Set(data, CoinsSpentKey, CoinsSpent);
			StorageHelpers.DictionaryField.Set(data, DiamondsSpentKey, DiamondsSpent);
			StorageHelpers.DictionaryField.Set(data, SessionsKey, Sessions);
			StorageHelpers.DictionaryField.Set(data, SplitTestStatsKey, SplitTestStats.Serialize());
			StorageHelpers.SubDictionary.Set(data, CardPacksUpspedKey, CardPacksUpsped);
			StorageHelpers.SubDictionary.Set(data, DiamondsSpentOnCardPacksUpspedKey, DiamondsSpendOnCardPacksUpsped);
			StorageHelpers.SubDictionary.Set(data, CardPacksBoughtKey, CardPacksBought);
			StorageHelpers.SubDictionary.Set(data, TimesDiamondsConvertedKey, TimesDiamondsConverted);

			return data;
		}

		public void OnApplicationPause(bool pause)
		{
			// On pause, the elapsed stretch is folded into _minutesPlayed before running is
			// cleared, because MinutesPlayed adds the stretch only while running is true;
			// reversing the order would drop those minutes.
			if(pause) {
                _minutesPlayed = MinutesPlayed;  
			} else {
				// On resume, the reference time moves to now so the paused interval is not counted
				// as play.
				_timeAtInitialization = DateTime.UtcNow;
			}
			
			running = !pause;
		}

		/// <summary>
		/// Builds a flat string map: scalar stats under their key constants, the deck and campaign
		/// history as comma-separated strings, and nested tallies under "prefix.subkey" keys such
		/// as "CardPacksBought.&lt;type name&gt;".
		/// </summary>
		public Dictionary<string, string> ToStringStringDictionary()
		{
			var dictToReturn = new Dictionary<string, string>();
			// Play time is truncated to whole minutes, e.g. 135.8 becomes "135".
			dictToReturn[GameStats.MinutesPlayedKey] = ((int)MinutesPlayed).ToString();
			dictToReturn[GameStats.SlotCardPacksOpenedKey] = SlotCardPacksOpened.ToString();
			dictToReturn[GameStats.FreeCardPacksOpenedKey] = FreeCardPacksOpened.ToString();
			dictToReturn[GameStats.VictoryCardPacksOpenedKey] = VictoryCardPacksOpened.ToString();
			dictToReturn[GameStats.CoinsSpentKey] = CoinsSpent.ToString();
			dictToReturn[GameStats.DiamondsSpentKey] = DiamondsSpent.ToString();
			dictToReturn[GameStats.SessionsKey] = Sessions.ToString();
			dictToReturn[GameStats.BattlesWonKey] = BattlesWon.ToString();
			dictToReturn[GameStats.BattlesLostKey] = BattlesLost.ToString();
			// The deck and TimesPlayed entries start empty so the loops below can append with +=
			// and use the length check to put commas only between items.
			dictToReturn[GameStats.ActiveBattleDeckKey] = string.Empty;
			dictToReturn[GameStats.TrophiesKey] = Trophies.ToString();
			dictToReturn[GameStats.LevelKey] = Level.ToString();
			dictToReturn[GameStats.CoinsKey] = Coins.ToString();
			dictToReturn[GameStats.DiamondsKey] = Diamonds.ToString();
			dictToReturn[GameStats.TimesPlayedKey] = string.Empty;
			dictToReturn[GameStats.VideosWatchedKey] = VideosWatchedCount.ToString();
			dictToReturn[GameStats.TournamentBattlesWonKey] = TournamentBattlesWon.ToString();
			dictToReturn[GameStats.TournamentBattlesLostKey] = TournamentBattlesLost.ToString();
			dictToReturn[GameStats.TournamentTrophiesKey] = TournamentTrophies.ToString();

			// Each card becomes "<name>:<level>", e.g. two cards at levels 3 and 1 give
			// "<name>:3,<name>:1".
			foreach (var card in BattleDeck)
			{
				if (dictToReturn[GameStats.ActiveBattleDeckKey].Length > 0)
				{
					dictToReturn[GameStats.ActiveBattleDeckKey] += ",";
				}

				dictToReturn[GameStats.ActiveBattleDeckKey] += card.Name + ":" + card.Level.ToString();
			}

			foreach (KeyValuePair<int, KeyValuePair<int, int>> pair in TimesPlayed)
			{
				if(dictToReturn[GameStats.TimesPlayedKey].Length > 0)
				{
					dictToReturn[GameStats.TimesPlayedKey] += ",";
				}

				// Each played checkpoint becomes "number:wins:losses", e.g. checkpoint 2 with 3
				// wins and 1 loss and checkpoint 5 with 0 wins and 2 losses give "2:3:1,5:0:2".
				dictToReturn[GameStats.TimesPlayedKey] += pair.Key.ToString() + ":" + pair.Value.Key.ToString() + ":" + pair.Value.Value.ToString();
			}

			// Add split test stats
			foreach (KeyValuePair<string, string> stat in SplitTestStats.ToStringStringDictionary())
			{
				// Split-test keys become "splitTestChoice.<key>", which keeps them apart from the
				// top-level stat keys.
				var key = string.Format("{0}.{1}", SplitTestStatsPrefix, stat.Key);
				dictToReturn[key] = stat.Value;
			}

			// Add card packs stats
			foreach(var pair in CardPacksUpsped)
			{
				// Indexer assignment overwrites an existing entry rather than throwing if a
				// composed key collides.
				var key = string.Format("{0}.{1}", CardPacksUpspedKey, pair.Key);
				dictToReturn[key] = pair.Value.ToString();
			}
        
			foreach(var pair in DiamondsSpendOnCardPacksUpsped)
			{
				var key = string.Format("{0}.{1}", DiamondsSpentOnCardPacksUpspedKey, pair.Key);
				dictToReturn[key] = pair.Value.ToString();
			}

			foreach(var pair in CardPacksBought)
			{
				var key = string.Format("{0}.{1}", CardPacksBoughtKey, pair.Key);
				dictToReturn[key] = pair.Value.ToString();
			}

			foreach(var pair in TimesDiamondsConverted)
			{
				var key = string.Format("{0}.{1}", TimesDiamondsConvertedKey, pair.Key);
				dictToReturn[key] = pair.Value.ToString();
			}
			
			return dictToReturn;
		}

		public override string ToString()
		{
			// BattleDeck, TimesPlayed and SplitTestStats are formatted with their own ToString,
			// and building this string queries the same live sources as the getters.
			return string.Format(
				"[GameStats: MinutesPlayed={0}, SlotCardPacksOpened={1}, " +
				"FreeCardPacksOpened={2}, VictoryCardPacksOpened={3}, " +
				"CoinsSpent={4}, DiamondsSpent={5}, Sessions={6}, " +
				"BattlesWon={7}, BattlesLost={8}, PvpBattlesWon={9}, PvpBattlesLost={10}, TournamentTrophies={11}, " +
				"BattleDeck={12}, Trophies={13}, Level={14}, " +
				"Coins={15}, Diamonds={16}, VideosWatchedCount={17}, TimesPlayed={18}, " +
				"SplitTestStats={19}]",
				MinutesPlayed, SlotCardPacksOpened, FreeCardPacksOpened, VictoryCardPacksOpened,
				CoinsSpent, DiamondsSpent, Sessions, BattlesWon, BattlesLost, TournamentBattlesWon, TournamentBattlesLost, TournamentTrophies, BattleDeck, 
				Trophies, Level, Coins, Diamonds, VideosWatchedCount, TimesPlayed, SplitTestStats);
		}
	}
}
