/*
 * Fetches a page of leaderboard rows from the game backend and turns them into plain entry objects
 * for the caller. The public GetLeaderboardData fixes the board short code and hands off to the
 * private overload. That overload runs inside the authenticator's TryAuthenticated action, checks
 * connectivity, and sends a log-event request carrying paging and filter flags. It reports each
 * outcome it reaches through the optional callback as a LeaderboardResult. On success, each
 * element of the script data list "data" is mapped into a LeaderboardEntry, which also rebuilds a
 * BattleDeck from the entry's JSON deck string.
 */
using System;
using System.Collections.Generic;
using MELROREN.ExtensionMethods;
using MELROREN.Utilities;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace MELROREN.GameSparks
{
  public class LeaderboardsController : GameSparksControllerBase
  {
    GameSparksAuthenticator _auth;

    public LeaderboardsController(GameSparksAuthenticator authenticator)
    {
      _auth = authenticator;
    }

    public class LeaderboardEntry
    {
      public LeaderboardEntry(string displayName, string userId, long? rank, string deck, long? primary, long? secondary, long? tertiary, long? quaternary)
      {
        DisplayName = displayName;
        UserId = userId;
        // A null rank or score becomes 0, so a missing rank cannot be told apart from a rank of 0.
        Rank = rank.HasValue ? rank.Value : 0;
        Primary = primary.HasValue ? primary.Value : 0;
        Secondary = secondary.HasValue ? secondary.Value : 0;
        Tertiary = tertiary.HasValue ? tertiary.Value : 0;
        Quaternary = quaternary.HasValue ? quaternary.Value : 0;
        // A null or empty deck string gives an empty BattleDeck. Any other string is parsed to
        // GSData and then converted by GSDataToBattleDeck.
        Deck = (string.IsNullOrEmpty(deck)) ? new MELROREN.Model.BattleDeck(new List<MELROREN.Model.PlayerCard>()) : GSDataToBattleDeck(GSDataFromDeckString(deck));
      }
      public string DisplayName { get; private set; }
      public string UserId { get; private set; }
      public long Primary { get; private set; }
      public long Secondary { get; private set; }
      public long Tertiary { get; private set; }
      public long Quaternary { get; private set; }
      public long Rank { get; private set; }
      public MELROREN.Model.BattleDeck Deck { get; private set; }

      /// <summary>
      /// If the parsed JSON is not an object, for example an array, this logs the raw string and
      /// returns an empty GSData rather than failing here.
      /// </summary>
      public static GSData GSDataFromDeckString(string deckString)
      {
        var deckObj = GSJson.From(deckString);
        var deckDict = deckObj as IDictionary<string, object>;
        if (deckDict == null)
        {
          UnityEngine.Debug.LogErrorFormat("[GS] Received invalid string in leaderboardEntry.Deck:\n{0}", deckString);
          return new GSData();
        }

        return new GSData(deckDict);
      }
    }

    public class Leaderboard
    {
      public Leaderboard(IList<LeaderboardEntry> entries)
      {
        Entries = entries;
      }
      public IList<LeaderboardEntry> Entries { get; private set; }
      /// <summary>
      /// Reads Entries directly, so the constructor must receive a non-null list.
      /// </summary>
      public int Count { get { return Entries.Count; } }
    }

    public class LeaderboardResult : Result
    {
      /// <summary>
      /// Every failure path in this file passes a null leaderboard, so callers should check Error
      /// or Success before reading it.
      /// </summary>
      public LeaderboardResult(GSError error, Leaderboard leaderboard)
        : base(error)
      {
        this.Leaderboard = leaderboard;
      }

      public Leaderboard Leaderboard { get; private set; }
    }

    /// <summary>
    /// Always queries the "GlobalScoreLB" board. The other arguments are passed through unchanged.
    /// </summary>
    public void GetLeaderboardData(int entryCount, int entryOffset = 0, bool aroundMe = false, bool friendsOnly = false, Action<LeaderboardResult> callback = null)
    {
      GetLeaderboardData("GlobalScoreLB", entryCount, entryOffset, aroundMe, friendsOnly, callback);
    }

    void GetLeaderboardData(string shortCode, int entryCount, int entryOffset = 0, bool aroundMe = false, bool friendsOnly = false, Action<LeaderboardResult> callback = null)
    {
      _auth.TryAuthenticated(() =>
      {
        // Without a GS connection, this fails with NoConnection and sends nothing.
        if (!GS.Available)
        {
          EventTools.Fire(callback, new LeaderboardResult(GSError.NoConnection, null));
          return;
        }

        new LogEventRequest_GetLeaderboardData()
          .Set_LeaderboardShortCode(shortCode)
          .Set_EntryCount(entryCount)
          .Set_EntryOffset(entryOffset)
          .Set_AroundMe(aroundMe)
          .Set_FriendsOnly(friendsOnly)
          .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
          .Send(response =>
          {
            var result = FormulateResult(response);
            // Only GSError.Other is logged. Other errors reach the callback without being logged.
            if (result.Error == GSError.Other)
            {
              LogErrors(response);
            }

            if (!result.Success)
            {
              EventTools.Fire(callback, new LeaderboardResult(result.Error, null));
              return;
            }

            var scriptData = response.ScriptData;
            // A successful response with no script data is still reported as GSError.Other.
            if (scriptData == null)
            {
              UnityEngine.Debug.LogError("No script data in the response of GetLeaderboardData with ShortCode '" + shortCode + "'");
              EventTools.Fire(callback, new LeaderboardResult(GSError.Other, null));
              return;
            }
            var entries = scriptData.GetGSDataList("data");
            // A missing "data" list produces an empty leaderboard, not an error.
            if (entries == null)
            {
              entries = new List<GSData>();
            }

            var leaderboardEntries = entries.Map(entry =>
            {
              // Every row is read through the GlobalScoreLB typed wrapper, whatever shortCode was
              // requested. Points fills Primary and the other three scores are 0. For example,
              // Rank 3 with Points 1200 gives Rank 3, Primary 1200 and Secondary 0.
              var typedEntry = new _LeaderboardEntry_GlobalScoreLB(entry);
              return new LeaderboardEntry(typedEntry.UserName, typedEntry.UserId, typedEntry.Rank, typedEntry.Deck, typedEntry.Points, 0, 0, 0);
            });

            EventTools.Fire(callback, new LeaderboardResult(GSError.None, new Leaderboard(leaderboardEntries)));
          });
      });
    }
  }
}
