/*
 * Builds a tournament snapshot from GameSparks script data, logging errors when required fields
 * are missing but still giving every property a default, then sorts the leagues by minimum
 * trophies and records each league's position. The same state can be written to and restored from
 * a string-keyed dictionary through Serialize and Deserialize, which use their own storage keys
 * rather than the JSON keys. Display helpers turn a sorted league index into a number counted from
 * the top, so the league with the highest minimum shows as 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks;
using GameSparks.Core;
using MELROREN.ExtensionMethods;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.GameSparks
{
    /// <summary>
    /// The general information to display and evaluate players while participating in a tournament.
    /// </summary>
    public class Tournament : StorageHelpers.IDictionaryStored
    {
        #region JSON keys

        /// <summary>
        /// JSON keys are read only by the GSData constructor, while the storage keys below are a
        /// separate set for dictionary persistence, so the league is read as "League" but stored as
        /// "CurrentLeague".
        /// </summary>
        private const string EnteredJsonKey   = "Entered";
        private const string TrophiesJsonKey  = "Trophies";
        private const string LeagueJsonKey    = "League";
        private const string LeaguesJsonKey   = "Leagues";

        private const string EntryCostCoinsJsonKey = "EntryCostCoins";

        // Encompasses all properties in the field of a tournament which should be handled by initializing members
        private const string TournamentAvailableJsonKey = "TournamentAvailable";
        private const string EndTimeJsonKey = "EndTimeUtc";

        #endregion

        #region Storage keys

        private const string KeyIsAvailable = "IsAvailable";
        private const string KeyEntered = "Entered";
        private const string KeyTrophies = "Trophies";
        private const string KeyEntryCostCoins = "EntryCostCoins";
        private const string KeyEndTime = "EndTime";
        private const string KeyLeague = "CurrentLeague";
        private const string KeyLeagues = "Leagues";

        #endregion

        public bool IsAvailable { get; private set; }
        public bool Entered { get; private set; }
        /// <summary>
        /// True once EndTime is at or before the current UTC time; a tournament restored without an
        /// end time gets DateTime.MinValue and so counts as expired.
        /// </summary>
        public bool Expired { get { return (EndTime - DateTime.UtcNow).CompareTo(TimeSpan.Zero) <= 0; } }

        public long Trophies { get; private set; }
        public int EntryCostCoins { get; private set; }

        public DateTime EndTime { get; private set; }

        // the (0-)index of the player's corresponding league
        public int League { get; private set; }

        /// <summary>
        /// After GSData construction this list is in ascending MinimumTrophies order and each
        /// league's Index equals its position, which the display helpers depend on.
        /// </summary>
        public List<League> Leagues { get; private set; }

        public Tournament(GSData scriptData)
        {
            if (scriptData == null)
            {
                throw new ArgumentException("Received 'null'.", "scriptData");
            }

            // Every value is first read as nullable so its presence can be checked before defaults
            // are applied further down.
            var isAvailableValue = scriptData.GetBoolean(TournamentAvailableJsonKey);
            var enteredValue = scriptData.GetBoolean(EnteredJsonKey);
            var endTimeValue = scriptData.GetLong(EndTimeJsonKey);
            var entryCostCoinsValue = scriptData.GetInt(EntryCostCoinsJsonKey);
            var leaguesValue = scriptData.GetGSDataList(LeaguesJsonKey);

            var trophiesValue = scriptData.GetLong(TrophiesJsonKey);
            var leagueValue = scriptData.GetInt(LeagueJsonKey);

            // Don't need this information if no tournament is available
            if (leaguesValue == null)
            {
                leaguesValue = new List<GSData>();
            }

            // Missing fields are only logged and never thrown, so construction always finishes
            // with defaults; trophies and league are checked only when the player has entered.
            if (!isAvailableValue.HasValue)
            {
                // This value must be present!
                Debug.LogErrorFormat("Missing field {1} while parsing {0}.\nJSON:\n{2}",
                                     typeof(Tournament),
                                     TournamentAvailableJsonKey,
                                     scriptData.JSON);
            }
            else if (isAvailableValue.Value)
            {
                // If a tournament is available, certain values must be present
                if (!enteredValue.HasValue       ||
                    !endTimeValue.HasValue       ||
                    !entryCostCoinsValue.HasValue ||
                    leaguesValue.Count == 0)
                {
                    Debug.LogErrorFormat("Missing field {1}, {2}, {3} and/or {4} while parsing {0}.\nJSON:\n{5}",
                                         typeof(Tournament),
                                         EnteredJsonKey,
                                         EndTimeJsonKey,
                                         EntryCostCoinsJsonKey,
                                         LeaguesJsonKey,
                                         scriptData.JSON);
                }

                if (enteredValue.HasValue && enteredValue.Value)
                {
                    // If the player has entered a tournament, its current state must be present
                    if (!trophiesValue.HasValue || !leagueValue.HasValue)
                    {
                        Debug.LogErrorFormat("Missing fields {1} and/or {2} while parsing {0}.\nJSON:\n{3}",
                                             typeof(Tournament),
                                             TrophiesJsonKey,
                                             LeagueJsonKey,
                                             scriptData.JSON);
                    }
                }
            }

            // Absent values fall back to false or zero. EndTimeUtc holds milliseconds since Epoch,
            // so 90000 gives Epoch plus 90 seconds, and a missing value gives Epoch itself.
            IsAvailable = isAvailableValue.HasValue ? isAvailableValue.Value : false;
            Entered = enteredValue.HasValue ? enteredValue.Value : false;
            EndTime = GameSparksControllerBase.Epoch.AddMilliseconds(endTimeValue.HasValue ? endTimeValue.Value : 0L);
            EntryCostCoins = entryCostCoinsValue.HasValue ? entryCostCoinsValue.Value : 0;
            Trophies = trophiesValue.HasValue ? trophiesValue.Value : 0L;
            League = leagueValue.HasValue ? leagueValue.Value : 0;

            this.Leagues = leaguesValue.MapIf(data => new League(data), x => x != null);

            // The comparison subtracts minimums, giving ascending order: minimums 500, 0 and 200
            // end up as 0, 200, 500.
            Leagues.Sort((lhs, rhs) => lhs.MinimumTrophies - rhs.MinimumTrophies);

            // Indices must be set after the sort so that each league's Index matches its sorted
            // position.
            for (int i = 0, j = Leagues.Count; i < j; i++)
            {
                Leagues[i].SetIndex(i);
            }
        }

        /// <summary>
        /// De-serialization constructor
        /// </summary>
        public Tournament()
        { }

        /// <summary>
        /// Each missing key falls back to false or zero. EndTime is read as ticks and marked UTC,
        /// and Leagues is restored in its stored order without the sort and SetIndex pass the
        /// GSData constructor performs.
        /// </summary>
        public void Deserialize(Dictionary<string, object> storage)
        {
            IsAvailable = StorageHelpers.DictionaryField.Get(storage, false, KeyIsAvailable);
            Entered     = StorageHelpers.DictionaryField.Get(storage, false, KeyEntered);
            Trophies    = StorageHelpers.DictionaryField.Get(storage, 0L, KeyTrophies);
            EntryCostCoins = StorageHelpers.DictionaryField.Get(storage, 0, KeyEntryCostCoins);
            EndTime     = new DateTime(StorageHelpers.DictionaryField.Get(storage, DateTime.MinValue.Ticks, KeyEndTime), DateTimeKind.Utc);
            League      = StorageHelpers.DictionaryField.Get(storage, 0, KeyLeague);
            Leagues     = StorageHelpers.SubListDictionary<League>.FromStorage(storage, "Leagues");
        }

        /// <summary>
        /// EndTime is written as ticks, the form Deserialize reads back; the leagues list goes in
        /// as a nested storage list under the same "Leagues" key Deserialize reads.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            var outputStorage = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(outputStorage, KeyIsAvailable, IsAvailable);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyEntered, Entered);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyTrophies, Trophies);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyEntryCostCoins, EntryCostCoins);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyEndTime, EndTime.Ticks);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyLeague, League);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyLeagues, StorageHelpers.SubListDictionary<League>.ToStorage(Leagues));
            return outputStorage;
        }

        /// <summary>
        /// Counts from the top of the ascending list: with 4 leagues, index 3 shows as 1 and index
        /// 0 shows as 4.
        /// </summary>
        public int DisplayLeagueNumber(int leagueIndex)
        {
            return Leagues.Count - leagueIndex;
        }

        public int DisplayLeagueNumber(League league)
        {
            return DisplayLeagueNumber(league.Index);
        }

        // Zero-based display league number, used as the league's icon index
        public int LeagueIconIndex(int leagueIndex)
        {
            // With 4 leagues, index 3 gives icon 0 and index 0 gives icon 3.
            return DisplayLeagueNumber(leagueIndex) - 1;
        }

        public int LeagueIconIndex(League league)
        {
            return LeagueIconIndex(league.Index);
        }
    }
}
