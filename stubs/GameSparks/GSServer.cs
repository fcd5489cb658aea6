// Stand-in for the GameSparks backend, the game's server (which no longer exists): an in-process server that keeps its state
// in memory and answers the requests GS sends it, the built-in authentication requests and every custom event of the game's
// generated request classes, from what it stored and what the request carries.
//
// Test switches: `GSServer.Instance = new GSServer()` starts from an empty server; `Online = false` answers every request with
// {"error":"timeout"} (and a DefaultPlatform does not connect); the tournament data (TournamentAvailable, TournamentEntryCostCoins,
// TournamentDuration, TournamentLeagues, TrophiesGainedOnWin/LostOnLoss, MatchRewardProperties) and Properties can be changed;
// setting TournamentEndUtc in the past ends the running tournament at the next request. Players and Feed hold what was stored.
//
// Shapes that are this stand-in's choice:
// - Feed entry: {EntryId, UserId, DisplayName, TimeCreatedUtc (ms since 1970), Type, EntryData}; Type is CardUnlock, CardUpgrade,
//   CardRequest, TournamentLeague or BossBattleWon; EntryData holds the fields that the game sends for that type.
// - GetFriendsFeed, GetGlobalFeed, GetCardRequests answer {data: [entry, ...]}, newest first. Friends feed: the player's own and
//   their friends' entries created before UntilTimeUtc (absent or 0: now), at most 50. Global feed: everyone's entries before
//   untilTimeUtc, at most maxEntryCount (absent or 0: 50). Card requests: the player's own requests that are still Open.
// - State.PendingRewards: [rewards, ...], one for each finished tournament the player had entered: the Rewards of the league they
//   finished in (the keys of a league's Rewards: Diamonds, Coins, Pack, Cards). TournamentClaimRewards clears them and answers
//   {Claimed: [the same list]}. TournamentGetOpponents answers {Opponents: [opponent, ...]} (the other entrants).
// - Errors of the stand-in's own: {"authentication":"NOTAUTHORIZED"} (event before signing in), {"ShortCode":"INVALID"},
//   {"LeaderboardShortCode":"INVALID"}, {"RequestId":"INVALID"|"CLOSED"}, {"Tournament":"UNAVAILABLE"|"ENTERED"|"NOT_ENTERED"},
//   {"MatchId":"INVALID"}; the client maps them all to Other.
//
// Rules:
// - DeckPower, answered to every event that carries a deck: the sum of the levels in that deck.
// - CampaignBattleWon (and each win of CampaignBattlesWon) adds the battleground's PointsArena, or PointsBoss when the arena is the
//   battleground's last, to the player's GlobalScoreLB score; winning the last arena adds a BossBattleWon entry {Territory}. Points
//   and arena counts come from Properties["BattlegroundScoreSettings"].List[battleground - 1] = {PointsArena, PointsBoss, Arenas}
//   (by default two battlegrounds of three arenas, as in the shipped balance file).
// - Tournament: entering starts at 0 trophies; a won match adds its TrophiesGainedOnWin, a lost one takes its TrophiesLostOnLoss
//   (not below 0); League = index, in MinTrophies order, of the highest league whose MinTrophies <= trophies; a win that raises
//   it adds a TournamentLeague entry {LeagueDisplayNumber = league count - index}. The opponent is the other entrant closest in
//   trophies, or a copy of the player (deck, level, trophies, name) when nobody else has entered. When TournamentEndUtc has passed,
//   the next request ends the tournament (each entrant gets a pending reward) and starts the next one, TournamentDuration long.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameSparks.Core
{
	public class GSServer
	{
		public static GSServer Instance = new GSServer();

		internal const string Timeout = "{\"error\":{\"error\":\"timeout\"}}";
		const int FeedPageSize = 50;

		public bool Online = true;

		public Dictionary<string, object> Properties = new Dictionary<string, object>
		{
			{ "BattlegroundScoreSettings", new Dictionary<string, object> { { "List", new List<object>
			{
				new Dictionary<string, object> { { "PointsArena", 10L }, { "PointsBoss", 30L }, { "Arenas", 3L } },
				new Dictionary<string, object> { { "PointsArena", 20L }, { "PointsBoss", 60L }, { "Arenas", 3L } },
			} } } },
		};
		public long PropertiesTimeToLiveSeconds = 3600;

		public bool TournamentAvailable = true;
		public int TournamentEntryCostCoins = 100;
		public TimeSpan TournamentDuration = TimeSpan.FromDays(7);
		public DateTime TournamentEndUtc;
		public List<Dictionary<string, object>> TournamentLeagues = new List<Dictionary<string, object>>
		{
			new Dictionary<string, object> { { "MinTrophies", 0L }, { "Rewards", new Dictionary<string, object> { { "Coins", 50L } } } },
			new Dictionary<string, object> { { "MinTrophies", 100L }, { "Rewards", new Dictionary<string, object> { { "Coins", 100L }, { "Diamonds", 5L } } } },
			new Dictionary<string, object> { { "MinTrophies", 250L }, { "Rewards", new Dictionary<string, object> { { "Diamonds", 10L }, { "Pack", "Gold" } } } },
		};
		public long TrophiesGainedOnWin = 30;
		public long TrophiesLostOnLoss = 20;
		public Dictionary<string, object> MatchRewardProperties = new Dictionary<string, object>
		{
			{ "MinimumCoinReward", 10L }, { "MaximumCoinReward", 30L },
			{ "Chances", new Dictionary<string, object> { { "Common", 70L }, { "Rare", 22L }, { "Epic", 7L }, { "Legendary", 1L } } },
		};

		public readonly List<Player> Players = new List<Player>();
		public readonly List<Dictionary<string, object>> Feed = new List<Dictionary<string, object>>();

		readonly Dictionary<string, Match> _matches = new Dictionary<string, Match>();
		readonly Random _random = new Random();
		long _lastId;

		public class Player
		{
			public string UserId, UserName, Password, DisplayName, DeviceId, FriendCode, GameVersion;
			public readonly HashSet<string> Friends = new HashSet<string>();
			public readonly Dictionary<string, CloudSave> CloudSaves = new Dictionary<string, CloudSave>();
			public long? Score;
			public long HighestBattleground, HighestArena;
			public Dictionary<string, object> Deck = new Dictionary<string, object>();
			public long Level;
			public bool Entered;
			public long Trophies;
			public readonly List<object> PendingRewards = new List<object>();
		}

		public class CloudSave
		{
			public string Data, GameVersion;
			public long TimeUtc;
			public IDictionary<string, object> MetaData;
			public readonly Dictionary<string, object> DeviceSyncIndices = new Dictionary<string, object>();
		}

		class Match
		{
			public Player Player;
			public long Gained, Lost;
		}

		class Refusal : Exception
		{
			public readonly Dictionary<string, object> Error;

			public Refusal(string key, string value)
			{
				Error = new Dictionary<string, object> { { key, value } };
			}
		}

		static long Now { get { return Ms(DateTime.UtcNow); } }

		static long Ms(DateTime time) { return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }

		string NewId() { return (++_lastId).ToString("x24"); }

		internal string Receive(string requestJson, string userId)
		{
			if (!Online)
				return Timeout;

			GSData request = new GSData((IDictionary<string, object>)GSJson.From(requestJson));
			string requestClass = request.GetString("@class");
			Dictionary<string, object> response = new Dictionary<string, object> { { "@class", requestClass.Replace("Request", "Response") } };
			try
			{
				switch (requestClass)
				{
					case ".AuthenticationRequest":
						Player account = Players.Find(p => p.UserName != null && p.UserName == request.GetString("userName"));
						if (account == null || account.Password != request.GetString("password"))
							throw new Refusal("DETAILS", "UNRECOGNISED");
						SignIn(account, request, response);
						break;
					case ".RegistrationRequest":
						if (Players.Exists(p => p.UserName == request.GetString("userName")))
							throw new Refusal("USERNAME", "TAKEN");
						Player registered = new Player { UserId = NewId(), UserName = request.GetString("userName"),
							Password = request.GetString("password"), DisplayName = request.GetString("displayName") };
						Players.Add(registered);
						SignIn(registered, request, response);
						break;
					case ".DeviceAuthenticationRequest":
						string deviceId = request.GetString("deviceId");
						Player device = Players.Find(p => p.DeviceId != null && p.DeviceId == deviceId);
						if (device == null)
							Players.Add(device = new Player { UserId = NewId(), DeviceId = deviceId });
						SignIn(device, request, response);
						response["@class"] = ".AuthenticationResponse";
						break;
					default:
						Player player = Players.Find(p => p.UserId == userId);
						if (player == null)
							throw new Refusal("authentication", "NOTAUTHORIZED");
						response["scriptData"] = Event(player, request.GetString("eventKey"), request);
						break;
				}
			}
			catch (Refusal refusal)
			{
				response["error"] = refusal.Error;
			}
			return GSJson.To(response);
		}

		static void SignIn(Player player, GSData request, Dictionary<string, object> response)
		{
			GSData scriptData = request.GetGSData("scriptData");
			if (scriptData != null && scriptData.ContainsKey("GameVersion"))
				player.GameVersion = scriptData.GetString("GameVersion");
			response["userId"] = player.UserId;
			response["displayName"] = player.DisplayName;
		}

		Dictionary<string, object> Event(Player player, string eventKey, GSData request)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			GSData deck = request.GetGSData("deck") ?? request.GetGSData("Deck");
			if (deck != null)
			{
				player.Deck = new Dictionary<string, object>(deck.BaseData);
				answer["DeckPower"] = deck.BaseData.Keys.Sum(card => deck.GetLong(card) ?? 0);
			}
			if (request.ContainsKey("Level"))
				player.Level = request.GetLong("Level") ?? 1;
			if (eventKey.StartsWith("Tournament"))
				CheckTournament();

			switch (eventKey)
			{
				case "UpdateGameVersion":
					player.GameVersion = request.GetString("Version");
					break;
				case "CloudSaveFetchMetaData":
				case "CloudSavePullData":
					CloudSave save;
					bool hasSyncData = player.CloudSaves.TryGetValue(request.GetString("DataID") ?? "", out save);
					answer["HasSyncData"] = hasSyncData;
					if (hasSyncData)
					{
						answer["LastSyncDate"] = save.TimeUtc;
						answer["LastSyncDateDiff"] = save.TimeUtc - Now;
						answer["LastSyncMetaData"] = save.MetaData;
						answer["DeviceSyncIndices"] = save.DeviceSyncIndices;
						answer["GameVersion"] = save.GameVersion;
						if (eventKey == "CloudSavePullData")
							answer["LastSyncData"] = save.Data;
					}
					break;
				case "CloudSavePushData":
					string dataId = request.GetString("DataID") ?? "";
					if (!player.CloudSaves.TryGetValue(dataId, out save))
						player.CloudSaves[dataId] = save = new CloudSave();
					GSData metaData = request.GetGSData("MetaData") ?? new GSData();
					save.Data = request.GetString("Data");
					save.MetaData = metaData.BaseData;
					save.TimeUtc = Now;
					save.GameVersion = player.GameVersion;
					long index;
					if (metaData.ContainsKey("CloudSaveDeviceID") && long.TryParse(metaData.GetString("CloudSaveLastKnownIndex"), out index))
						save.DeviceSyncIndices[metaData.GetString("CloudSaveDeviceID")] = index;
					break;
				case "GetProperties":
					object property;
					if (!Properties.TryGetValue(request.GetString("ShortCode") ?? "", out property))
						throw new Refusal("ShortCode", "INVALID");
					answer["Property"] = property;
					answer["TimeToLiveSeconds"] = PropertiesTimeToLiveSeconds;
					break;
				case "CampaignBattleWon":
					WinCampaignBattle(player, request.GetLong("battleground") ?? 0, request.GetLong("arena") ?? 0);
					break;
				case "CampaignBattlesWon":
					foreach (GSData battle in (request.GetGSData("BattlesWon") ?? new GSData()).GetGSDataList("Events") ?? new List<GSData>())
						WinCampaignBattle(player, battle.GetLong("battleground") ?? 0, battle.GetLong("arena") ?? 0);
					break;
				case "CampaignBattleLost":
					break;
				case "CampaignProgressChanged":
					player.HighestBattleground = request.GetLong("HighestBattleground") ?? 0;
					player.HighestArena = request.GetLong("HighestArena") ?? 0;
					break;
				case "GetLeaderboardData":
					answer["data"] = Leaderboard(player, request);
					break;
				case "GetFriendCode":
					while (player.FriendCode == null)
					{
						string code = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[_random.Next(32)]).ToArray());
						if (!Players.Exists(p => p.FriendCode == code))
							player.FriendCode = code;
					}
					answer["FriendCode"] = player.FriendCode;
					break;
				case "AddFriend":
					string friendCode = request.GetString("FriendCode");
					Player friend = Players.Find(p => p.FriendCode != null && string.Equals(p.FriendCode, friendCode, StringComparison.OrdinalIgnoreCase));
					if (friend == null)
						throw new Refusal("FriendCode", "INVALID");
					if (friend == player)
						throw new Refusal("FriendCode", "IS_SELF");
					player.Friends.Add(friend.UserId);
					friend.Friends.Add(player.UserId);
					answer["FriendName"] = friend.DisplayName;
					break;
				case "CardUnlocked":
					AddEntry(player, "CardUnlock", new Dictionary<string, object> { { "CardName", request.GetString("CardName") }, { "Source", request.GetString("Source") } });
					break;
				case "CardUpgraded":
					AddEntry(player, "CardUpgrade", new Dictionary<string, object> { { "CardName", request.GetString("CardName") }, { "CardLevel", request.GetLong("CardLevel") } });
					break;
				case "CardRequested":
					answer["data"] = AddEntry(player, "CardRequest", new Dictionary<string, object> { { "CardName", request.GetString("CardName") },
						{ "AmountDonated", 0L }, { "AmountNeeded", request.GetLong("AmountNeeded") }, { "DonatedData", new List<object>() }, { "RequestStatus", "Open" } });
					break;
				case "CardDonated":
					Dictionary<string, object> requestEntry = Feed.Find(e => (string)e["Type"] == "CardRequest" && (string)e["EntryId"] == request.GetString("RequestId"));
					if (requestEntry == null)
						throw new Refusal("RequestId", "INVALID");
					GSData entryData = new GSData(requestEntry).GetGSData("EntryData");
					if (entryData.GetString("RequestStatus") != "Open" || entryData.GetLong("AmountDonated") >= entryData.GetLong("AmountNeeded"))
						throw new Refusal("RequestId", "CLOSED");
					entryData.BaseData["AmountDonated"] = entryData.GetLong("AmountDonated") + 1;
					List<object> donations = (List<object>)entryData.BaseData["DonatedData"];
					Dictionary<string, object> donation = donations.Cast<Dictionary<string, object>>().FirstOrDefault(d => (string)d["UserId"] == player.UserId);
					if (donation == null)
						donations.Add(donation = new Dictionary<string, object> { { "UserId", player.UserId }, { "Amount", 0L } });
					donation["Amount"] = (long)donation["Amount"] + 1;
					break;
				case "CardRequestsClaimed":
					object ids;
					(request.GetGSData("RequestIds") ?? new GSData()).BaseData.TryGetValue("RequestIds", out ids);
					foreach (Dictionary<string, object> entry in Feed.Where(e => (string)e["UserId"] == player.UserId && ((ids as List<object>) ?? new List<object>()).Contains(e["EntryId"])))
						((Dictionary<string, object>)entry["EntryData"])["RequestStatus"] = "Claimed";
					break;
				case "GetFriendsFeed":
					long friendsUntil = request.GetLong("UntilTimeUtc") ?? 0;
					answer["data"] = Entries(e => ((string)e["UserId"] == player.UserId || player.Friends.Contains((string)e["UserId"]))
						&& (friendsUntil <= 0 || (long)e["TimeCreatedUtc"] < friendsUntil), FeedPageSize);
					break;
				case "GetGlobalFeed":
					long globalUntil = request.GetLong("untilTimeUtc") ?? 0;
					long maxEntryCount = request.GetLong("maxEntryCount") ?? 0;
					answer["data"] = Entries(e => globalUntil <= 0 || (long)e["TimeCreatedUtc"] < globalUntil, maxEntryCount > 0 ? (int)maxEntryCount : FeedPageSize);
					break;
				case "GetCardRequests":
					answer["data"] = Entries(e => (string)e["UserId"] == player.UserId && (string)e["Type"] == "CardRequest"
						&& (string)((Dictionary<string, object>)e["EntryData"])["RequestStatus"] == "Open", int.MaxValue);
					break;
				case "TournamentGetState":
					answer["State"] = State(player);
					break;
				case "TournamentEnter":
					if (!TournamentAvailable)
						throw new Refusal("Tournament", "UNAVAILABLE");
					if (player.Entered)
						throw new Refusal("Tournament", "ENTERED");
					player.Entered = true;
					player.Trophies = 0;
					answer["State"] = State(player);
					break;
				case "TournamentGetMatch":
					if (!player.Entered)
						throw new Refusal("Tournament", "NOT_ENTERED");
					Player opponent = Players.Where(p => p.Entered && p != player && p.Deck.Count > 0)
						.OrderBy(p => Math.Abs(p.Trophies - player.Trophies)).FirstOrDefault() ?? player;
					string matchId = NewId();
					_matches[matchId] = new Match { Player = player, Gained = TrophiesGainedOnWin, Lost = TrophiesLostOnLoss };
					answer["Opponent"] = Opponent(opponent);
					answer["TrophiesGainedOnWin"] = TrophiesGainedOnWin;
					answer["TrophiesLostOnLoss"] = TrophiesLostOnLoss;
					answer["RewardProperties"] = MatchRewardProperties;
					answer["MatchId"] = matchId;
					break;
				case "TournamentBattleWon":
				case "TournamentBattleLost":
					Match match;
					if (!_matches.TryGetValue(request.GetString("MatchId") ?? "", out match) || match.Player != player)
						throw new Refusal("MatchId", "INVALID");
					_matches.Remove(request.GetString("MatchId"));
					int league = League(player.Trophies);
					player.Trophies = eventKey == "TournamentBattleWon" ? player.Trophies + match.Gained : Math.Max(0, player.Trophies - match.Lost);
					if (League(player.Trophies) > league)
						AddEntry(player, "TournamentLeague", new Dictionary<string, object> { { "LeagueDisplayNumber", (long)(TournamentLeagues.Count - League(player.Trophies)) } });
					answer["State"] = State(player);
					break;
				case "TournamentClaimRewards":
					answer["Claimed"] = new List<object>(player.PendingRewards);
					player.PendingRewards.Clear();
					break;
				case "TournamentGetOpponents":
					answer["Opponents"] = Players.Where(p => p.Entered && p != player).Select(Opponent).ToList();
					break;
				default:
					throw new Refusal("eventKey", "INVALID");
			}
			return answer;
		}

		void WinCampaignBattle(Player player, long battleground, long arena)
		{
			List<GSData> settings = new GSData(Properties).GetGSData("BattlegroundScoreSettings")?.GetGSDataList("List") ?? new List<GSData>();
			GSData battlegroundSettings = battleground >= 1 && battleground <= settings.Count ? settings[(int)battleground - 1] : new GSData();
			bool lastArena = arena == battlegroundSettings.GetLong("Arenas");
			player.Score = (player.Score ?? 0) + (battlegroundSettings.GetLong(lastArena ? "PointsBoss" : "PointsArena") ?? 0);
			if (lastArena)
				AddEntry(player, "BossBattleWon", new Dictionary<string, object> { { "Territory", battleground } });
		}

		List<object> Leaderboard(Player player, GSData request)
		{
			if (request.GetString("LeaderboardShortCode") != "GlobalScoreLB")
				throw new Refusal("LeaderboardShortCode", "INVALID");
			bool friendsOnly = (request.GetGSData("FriendsOnly") ?? new GSData()).GetBoolean("value") ?? false;
			List<Player> ranked = Players.Where(p => p.Score.HasValue && (!friendsOnly || p == player || player.Friends.Contains(p.UserId)))
				.OrderByDescending(p => p.Score.Value).ToList();
			int count = (int)(request.GetLong("EntryCount") ?? 0);
			int offset = (int)(request.GetLong("EntryOffset") ?? 0);
			if ((request.GetGSData("AroundMe") ?? new GSData()).GetBoolean("value") ?? false)
			{
				int mine = ranked.IndexOf(player);
				if (mine < 0)
					throw new Refusal("LeaderboardShortCode", "NO_ENTRY");
				offset += Math.Max(0, mine - count / 2);
			}
			List<object> entries = new List<object>();
			for (int i = Math.Max(0, offset); i < Math.Min(ranked.Count, offset + count); i++)
				entries.Add(new Dictionary<string, object> { { "userName", ranked[i].DisplayName }, { "userId", ranked[i].UserId },
					{ "rank", (long)(i + 1) }, { "Points", ranked[i].Score }, { "Deck", GSJson.To(ranked[i].Deck) } });
			return entries;
		}

		Dictionary<string, object> AddEntry(Player player, string type, Dictionary<string, object> entryData)
		{
			Dictionary<string, object> entry = new Dictionary<string, object> { { "EntryId", NewId() }, { "UserId", player.UserId },
				{ "DisplayName", player.DisplayName }, { "TimeCreatedUtc", Now }, { "Type", type }, { "EntryData", entryData } };
			Feed.Add(entry);
			return entry;
		}

		List<object> Entries(Func<Dictionary<string, object>, bool> filter, int count)
		{
			return Enumerable.Reverse(Feed).Where(filter).Take(count).Cast<object>().ToList();
		}

		void CheckTournament()
		{
			if (DateTime.UtcNow < TournamentEndUtc)
				return;
			foreach (Player player in Players.Where(p => p.Entered))
			{
				player.PendingRewards.Add(SortedLeagues()[League(player.Trophies)]["Rewards"]);
				player.Entered = false;
			}
			_matches.Clear();
			TournamentEndUtc = DateTime.UtcNow + TournamentDuration;
		}

		List<Dictionary<string, object>> SortedLeagues()
		{
			return TournamentLeagues.OrderBy(l => new GSData(l).GetLong("MinTrophies") ?? 0).ToList();
		}

		int League(long trophies)
		{
			return Math.Max(0, SortedLeagues().FindLastIndex(l => (new GSData(l).GetLong("MinTrophies") ?? 0) <= trophies));
		}

		Dictionary<string, object> State(Player player)
		{
			Dictionary<string, object> state = new Dictionary<string, object> { { "TournamentAvailable", TournamentAvailable }, { "PendingRewards", player.PendingRewards } };
			if (TournamentAvailable)
			{
				state["Entered"] = player.Entered;
				state["EndTimeUtc"] = Ms(TournamentEndUtc);
				state["EntryCostCoins"] = TournamentEntryCostCoins;
				state["Leagues"] = TournamentLeagues;
			}
			if (TournamentAvailable && player.Entered)
			{
				state["Trophies"] = player.Trophies;
				state["League"] = League(player.Trophies);
			}
			return state;
		}

		static Dictionary<string, object> Opponent(Player player)
		{
			return new Dictionary<string, object> { { "DisplayName", player.DisplayName }, { "Trophies", player.Trophies },
				{ "Level", player.Level }, { "Deck", player.Deck } };
		}
	}
}
