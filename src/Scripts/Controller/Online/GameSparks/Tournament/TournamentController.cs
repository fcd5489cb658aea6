/*
 * Runs the client side of the tournament flow against GameSparks. It fetches the tournament state,
 * asks the server for a match by sending the active deck and level, enters the tournament, and
 * reports a win or a loss. CurrentTournament and CurrentMatch are shared state across these calls,
 * and both are cleared whenever the authenticator reports a login or a registration. The expected
 * call order is RetrieveMatch, then StartMatch, then WinMatch or LoseMatch, passing the opponent
 * that StartMatch returned. Each response is turned into a Result and checked for null script
 * data, and its State block is parsed by GetTournament. The rewards controller shares the
 * persisted storage dictionary with this controller.
 */
using System;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace MELROREN.GameSparks
{
    /**
     * A controller class for dealing with tournaments.
     */
    public class TournamentController : GameSparksControllerBase
    {
        #region Json keys

        /// <summary>
        /// TrophiesJsonKey, DisplayNameJsonKey, LevelJsonKey and DeckJsonKey are read inside the
        /// Opponent object by CreateOpponent, not at the top level of the script data.
        /// </summary>
        private const string TrophiesJsonKey = "Trophies";
        private const string OpponentJsonKey = "Opponent";
        private const string DisplayNameJsonKey = "DisplayName";
        private const string LevelJsonKey = "Level";
        private const string DeckJsonKey = "Deck";

        /// <summary>
        /// Both values sit at the top level of the match response's script data. RetrieveMatch
        /// fails if either is missing, and each is cast from long to int.
        /// </summary>
        private const string TrophiesGainedJsonKey = "TrophiesGainedOnWin";
        private const string TrophiesLostJsonKey = "TrophiesLostOnLoss";

        /// <summary>
        /// State holds the tournament block that GetTournament parses in the fetch, enter, win and
        /// lose responses. RewardProperties is read only from the match response.
        /// </summary>
        private const string StateJsonKey = "State";
        private const string RewardPropertiesJsonKey = "RewardProperties";

        /// <summary>
        /// The match id is read as a string with no null check and is later sent back when the
        /// match is resolved.
        /// </summary>
        private const string MatchIdJsonKey = "MatchId";

        /// <summary>
        /// Read inside the State block, and only by FetchTournament.
        /// </summary>
        private const string PendingRewardsKey = "PendingRewards";

        #endregion

        #region Storage keys

        /// <summary>
        /// Local storage key, written into the same dictionary that the rewards controller
        /// serializes.
        /// </summary>
        private const string KeyUnlockedSeenByPlayer = "UnlockedSeenByPlayer";

        #endregion

        // The auth controller for access to our login state.
        private readonly GameSparksAuthenticator _auth;
        /// <summary>
        /// Supplies UnlockLevel. Each controller instance creates its own copy.
        /// </summary>
        private readonly MELROREN.Properties.TournamentProperties _tournamentProperties = new MELROREN.Properties.TournamentProperties();

        /// <summary>
        /// Created in the constructor from the same storage dictionary, and returned by Serialize
        /// as the base of the output.
        /// </summary>
        private readonly TournamentRewardsController _rewardsController;

        /// <summary>
        /// Backing field for UnlockedSeenByPlayer. It is restored from storage in the constructor.
        /// </summary>
        private bool _unlockSeenByPlayer;

        public event Action TournamentChangedEvent;
        public event Action TournamentSeenByPlayerChanged;

        // Settings, register at the server, retrieve data from the server etc.

        public TournamentRewardsController RewardsController { get { return _rewardsController; } }

        /// <summary>
        /// Compares the root controller's player level against UnlockLevel inclusively. For
        /// example, level 5 with an unlock level of 5 counts as unlocked, while level 4 does not.
        /// </summary>
        public bool IsUnlocked { get { return MELROREN.Controller.RootController.Instance.Player.Level >= UnlockLevel; } }
        public int UnlockLevel { get { return _tournamentProperties.UnlockLevel; } }

        public bool UnlockedSeenByPlayer
        {
            get { return _unlockSeenByPlayer; }
            set
            {
                // The event fires only on an actual change. Deserialize assigns through this
                // setter during construction, so a stored true fires it before any outside code
                // can have subscribed.
                if (_unlockSeenByPlayer != value)
                {
                    _unlockSeenByPlayer = value;

                    Utilities.EventTools.Fire(TournamentSeenByPlayerChanged);
                }
            }
        }

        // whether the tournament state has been requested from the server at least once
        public bool StateAvailable { get; private set; }

        public Tournament CurrentTournament {get; private set;}
        /// <summary>
        /// True only between a successful RetrieveMatch and StartMatch. StartMatch refuses to run
        /// when this is false.
        /// </summary>
        public bool HasMatchAvailable { get { return CurrentMatch != null && !CurrentMatch.Started; } }
        /// <summary>
        /// A parsed tournament alone is not enough; its own IsAvailable flag must also be true.
        /// </summary>
        public bool HasTournament { get { return CurrentTournament != null && CurrentTournament.IsAvailable; } }
        public Match CurrentMatch { get; private set; }

        /// <summary>
        /// Deserialize runs before the rewards controller is built, and both read the same storage
        /// dictionary. Login and registration are routed to the same handler, so either one drops
        /// cached tournament and match state. Delete must be called to remove these subscriptions.
        /// </summary>
        public TournamentController(GameSparksAuthenticator authenticator, Dictionary<string, object> storage)
        {
            _auth = authenticator;
            StateAvailable = false;

            Deserialize(storage);
            _rewardsController = new TournamentRewardsController(authenticator, this, storage);

            _auth.LoggedInEvent += OnLoggedIn;
            _auth.RegisteredEvent += OnLoggedIn;
        }

        /// <summary>
        /// Kept separate from the constructor. It only forwards to the rewards controller.
        /// </summary>
        public void Initialize()
        {
            _rewardsController.Initialize();
        }

        /// <summary>
        /// Unsubscribes both handlers that the constructor added. Without this, the authenticator
        /// keeps the controller referenced.
        /// </summary>
        public void Delete()
        {
            _auth.LoggedInEvent -= OnLoggedIn;
            _auth.RegisteredEvent -= OnLoggedIn;
        }

        /// <summary>
        /// Starts from the rewards controller's dictionary and adds this controller's flag, so one
        /// dictionary carries both controllers' persisted data.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            var outputStorage = RewardsController.Serialize();
            StorageHelpers.DictionaryField.Set(outputStorage, KeyUnlockedSeenByPlayer, UnlockedSeenByPlayer);
            return outputStorage;
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            // Defaults to false when the key is absent, for example on first run.
            UnlockedSeenByPlayer = StorageHelpers.DictionaryField.Get(storage, false, KeyUnlockedSeenByPlayer);
        }

        /**
         * Fetches in whether there is a tournament available.
         */
        public void FetchTournament(System.Action<Result> callback)
        {
            // Clear the current information while we're at it
            CurrentTournament = null;

            // CurrentTournament has already been cleared at this point, so a fetch that fails here
            // or later leaves HasTournament false until a later success.
            if (!_auth.IsLoggedIn)
            {
                Utilities.EventTools.Fire(callback, new Result(GSError.NotLoggedIn));
                return;
            }

            new LogEventRequest_TournamentGetState()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Send(response =>
                {
                    // Only the GSError.Other case gets its raw response errors logged. Other
                    // failures go straight to the callback.
                    var result = FormulateResult(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if (!result.Success)
                    {
                        Utilities.EventTools.Fire(callback, result);
                        return;
                    }

                    // Every early exit still fires the callback, so a caller waiting on it is
                    // never left hanging.
                    if (response.ScriptData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' scriptData from server. Returning an error to the callback.");

                        // This should never happen... but on the client it may and leaves requests hanging!

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }
                    
                    // Contains the tournament state etc.
                    var tournamentData = response.ScriptData.GetGSData(StateJsonKey);

                    // The tournament block must sit under State. Without it the fetch is reported
                    // as a generic error.
                    if (tournamentData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' while retrieving state at key {0} in the scriptData.", StateJsonKey);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // On a parse failure GetTournament has already fired the error callback, so
                    // nothing more happens here. On success, pending rewards are handed over
                    // first, then StateAvailable is set, then the callback fires, and
                    // TournamentChangedEvent fires last.
                    bool success = GetTournament(tournamentData, callback);

                    if(success)
                    {
                        // The list is passed to the rewards controller exactly as returned, with
                        // no null check in this method.
                        List<GSData> pendingRewardScriptDatas = tournamentData.GetGSDataList(PendingRewardsKey);

                        _rewardsController.GetRewards(pendingRewardScriptDatas);

                        StateAvailable = true;

                        Utilities.EventTools.Fire(callback, result);

                        Utilities.EventTools.Fire(TournamentChangedEvent);
                    }
                });
        }

        // Sends the current prepared deck to the server and VALIDATES it. The player can be in any state in their
        // current matching process, we will determine whether they should be receiving an opponent or be on the waiting
        // list.
        public void RetrieveMatch(MELROREN.Model.Player player, Action<Result> callback)
        {
            // Clear the current information while we're at it.
            CurrentMatch = null;

            // CurrentMatch is cleared before the login check, so a stale match cannot be started
            // after any failed retrieval.
            if (!_auth.IsLoggedIn)
            {
                Utilities.EventTools.Fire(callback, new Result(GSError.NotLoggedIn));
                return;
            }

            // The server receives the active battle deck, converted to GSData, together with the
            // player's level, and decides the opponent from them.
            new LogEventRequest_TournamentGetMatch()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Set_Deck(BattleDeckToGSData(player.ActiveBattleDeck))
                .Set_Level(player.Level)
                .Send(response =>
                {
                    // Deck power is extracted from the response right after this and before the
                    // success check, so it also runs on failed responses.
                    var result = FormulateResult(response);

                    // Handle the potential deck power utilization
                    MELROREN.Controller.GameSparksControllerGame.GetDeckPowerFromResponse(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if(!result.Success)
                    {
                        Utilities.EventTools.Fire(callback, result);
                        return;
                    }

                    if (response.ScriptData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' scriptData from server. Returning an error to the callback.");

                        // This should never happen... but on the client it may and leaves requests hanging!

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // The opponent object is required. Its fields are validated later by
                    // CreateOpponent.
                    var opponentData = response.ScriptData.GetGSData(OpponentJsonKey);

                    if(opponentData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' in scriptData at key {0}.", OpponentJsonKey);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // Contains info for calculating our prospective trophies.
                    var trophiesGainedValue = response.ScriptData.GetLong(TrophiesGainedJsonKey);
                    var trophiesLostValue = response.ScriptData.GetLong(TrophiesLostJsonKey);

                    // A missing value is treated as an error rather than defaulted, so the
                    // opponent is only built with both trophy deltas known.
                    if (!trophiesGainedValue.HasValue || !trophiesLostValue.HasValue)
                    {
                        Debug.LogErrorFormat("[GS] Received invalid trophies data while retrieving opponents:\n{0} = {1}\n{2} = {3}",
                                             TrophiesGainedJsonKey,
                                             trophiesGainedValue,
                                             TrophiesLostJsonKey,
                                             trophiesLostValue);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // Narrowing casts. A value outside the int range would wrap instead of
                    // failing.
                    var trophiesGained = (int)trophiesGainedValue.Value;
                    var trophiesLost   = (int)trophiesLostValue.Value;

                    // Reward properties must be present. BattleRewardProperties is then built from
                    // them and attached to the opponent.
                    var battleRewardPropertiesData = response.ScriptData.GetGSData(RewardPropertiesJsonKey);

                    if(battleRewardPropertiesData == null)
                    {
                        Debug.LogError("[GS] Received no battle reward properties while retrieving opponents");

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    var rewardProperties = new BattleRewardProperties(battleRewardPropertiesData);
                    var opponent         = CreateOpponent(opponentData, trophiesGained, trophiesLost, rewardProperties);

                    // CreateOpponent returns null when the name, trophies or deck are missing, or
                    // when the deck is empty.
                    if(opponent == null)
                    {
                        Debug.LogErrorFormat("[GS] Found a null opponent. Data: {0}", opponentData);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // Extract the matchId from the data. We need that to notify the server of a match resolution.
                    var matchId = response.ScriptData.GetString(MatchIdJsonKey);

                    // Create an instance of a match and keep it as the current one
                    CurrentMatch = new Match(matchId, opponent);

                    // Only this path sets CurrentMatch, to an unstarted match. It does not touch
                    // CurrentTournament and does not fire TournamentChangedEvent.
                    Utilities.EventTools.Fire(callback, result);
                });
        }

        /// <summary>
        /// Sends the deck and level like RetrieveMatch, but reads the tournament State from the
        /// reply instead of an opponent.
        /// </summary>
        public void EnterTournament(MELROREN.Model.Player player, Action<Result> callback)
        {
            if (!_auth.IsLoggedIn)
            {
                Utilities.EventTools.Fire(callback, new Result(GSError.NotLoggedIn));
                return;
            }

            new LogEventRequest_TournamentEnter()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Set_Deck(BattleDeckToGSData(player.ActiveBattleDeck))
                .Set_Level(player.Level)
                .Send(response =>
                {
                    var result = FormulateResult(response);

                    // Handle the potential deck power utilization
                    MELROREN.Controller.GameSparksControllerGame.GetDeckPowerFromResponse(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if (response.ScriptData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' scriptData from server. Returning an error to the callback.");

                        // This should never happen... but on the client it may and leaves requests hanging!
                        Utilities.EventTools.Fire(callback, result);
                        return;
                    }

                    // Parsed with the same GetTournament path as the fetch. A parse failure
                    // reports through the callback inside GetTournament.
                    var tournamentData = response.ScriptData.GetGSData(StateJsonKey);
                            
                    if(tournamentData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' while retrieving state at key {0} in the scriptData.", StateJsonKey);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    bool tournamentSuccess = GetTournament(tournamentData, callback);

                    if(tournamentSuccess)
                    {
                        StateAvailable = true;

                        // After a successful parse, the rewards controller's highest awarded
                        // league is set to the league of the tournament just entered.
                        _rewardsController.HighestAwardedLeague = CurrentTournament.League;

                        Utilities.EventTools.Fire(callback, result);
                    }
                });
        }

        /// <summary>
        /// Three preconditions must hold: a current match exists, it has been started, and the
        /// opponent passed in compares equal under != to the match's opponent. Each failure logs an
        /// error and reports GSError.Other without contacting the server.
        /// </summary>
        public void WinMatch(MELROREN.Model.Player player, MELROREN.Model.OnlinePlayer opponent, Action<Result> callback)
        {
            // This should never happen, but it's better to fail gracefully rather than throw null references around...

            if (CurrentMatch == null)
            {
                Debug.LogError("CurrentMatch was null in `WinMatch`.");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            if (!CurrentMatch.Started)
            {
                Debug.LogError("Can't resolve a match while it hasn't been started.");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            if (CurrentMatch.Opponent != opponent)
            {
                Debug.LogError("Can't resolve a match that doesn't exist (anymore).");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            // Copying the id to allow quick clearing of the data
            var matchId = CurrentMatch.Id;

            // The match is cleared before the request is sent, so it cannot be resolved twice even
            // if this request fails. The copied id is what reaches the server.
            CurrentMatch = null;

            // The request is marked durable so the GameSparks SDK keeps it queued for resending.
            // It also carries the match id, deck and level.
            new LogEventRequest_TournamentBattleWon()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Set_Deck(BattleDeckToGSData(player.ActiveBattleDeck))
                .Set_MatchId(matchId)
                .Set_Level(player.Level)
                .SetDurable(true)
                .Send(response =>
                {
                    var result = FormulateResult(response);

                    // Handle the potential deck power utilization
                    MELROREN.Controller.GameSparksControllerGame.GetDeckPowerFromResponse(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if(!result.Success)
                    {
                        Utilities.EventTools.Fire(callback, result);
                        return;
                    }

                    if(response.ScriptData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' scriptData from server. Returning an error to the callback.");

                        // This should never happen... but on the client it may and leaves requests hanging!

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    var tournamentData = response.ScriptData.GetGSData(StateJsonKey);

                    if(tournamentData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' while sending battle won notification at key {0} in the scriptData.", StateJsonKey);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // Parses the updated tournament state from the reply. On failure GetTournament
                    // has already fired the error callback.
                    bool tournamentSuccess = GetTournament(tournamentData, callback);

                    if (tournamentSuccess)
                    {
                        Utilities.EventTools.Fire(callback, result);
                    }
                });
        }

        /// <summary>
        /// Mirrors WinMatch step for step. It differs only in the request type and the order in
        /// which the parameters are set.
        /// </summary>
        public void LoseMatch(MELROREN.Model.Player player, MELROREN.Model.OnlinePlayer opponent, Action<Result> callback)
        {
            // This should never happen, but it's better to fail gracefully rather than throw null references around...

            if(CurrentMatch == null)
            {
                Debug.LogError("CurrentMatch was null in `LoseMatch`.");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            if(!CurrentMatch.Started)
            {
                Debug.LogError("Can't resolve a match while it hasn't been started.");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            if(CurrentMatch.Opponent != opponent)
            {
                Debug.LogError("Can't resolve a match that doesn't exist (anymore).");

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return;
            }

            // Copying the id to allow quick clearing of the data
            var matchId = CurrentMatch.Id;

            // As in WinMatch, clearing before the request prevents a second resolution of the same
            // match.
            CurrentMatch = null;

            // Also marked durable and sent with the match id, so the server can tie the loss to
            // the match that RetrieveMatch produced.
            new LogEventRequest_TournamentBattleLost()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Set_Deck(BattleDeckToGSData(player.ActiveBattleDeck))
                .Set_Level(player.Level)
                .Set_MatchId(matchId)
                .SetDurable(true)
                .Send(response =>
                {
                    var result = FormulateResult(response);

                    // Handle the potential deck power utilization
                    MELROREN.Controller.GameSparksControllerGame.GetDeckPowerFromResponse(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if(!result.Success)
                    {
                        Utilities.EventTools.Fire(callback, result);
                        return;
                    }

                    if(response.ScriptData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' scriptData from server. Returning an error to the callback.");

                        // This should never happen... but on the client it may and leaves requests hanging!

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    var tournamentData = response.ScriptData.GetGSData(StateJsonKey);

                    if(tournamentData == null)
                    {
                        Debug.LogErrorFormat("[GS] Received 'null' while sending battle lost notification at key {0} in the scriptData.", StateJsonKey);

                        Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                        return;
                    }

                    // The callback fires only on a successful parse, because GetTournament reports
                    // its own failure.
                    bool tournamentSuccess = GetTournament(tournamentData, callback);

                    if (tournamentSuccess)
                    {
                        Utilities.EventTools.Fire(callback, result);
                    }
                });
        }

        /// <summary>
        /// This is the only place a match becomes started, which WinMatch and LoseMatch require.
        /// The returned opponent must be passed back to them. It returns null when no unstarted
        /// match exists.
        /// </summary>
        public MELROREN.Model.OnlinePlayer StartMatch()
        {
            if (!HasMatchAvailable)
            {
                // This was unexpected
                Debug.LogErrorFormat("There is no match available. You shouldn't be starting one.");
                return null;
            }

            // After Start, HasMatchAvailable becomes false, so a second call to StartMatch returns
            // null.
            CurrentMatch.Start();

            return CurrentMatch.Opponent;
        }

        #region Helper methods

        /// <summary>
        /// Builds the opponent from the Opponent object plus the trophy deltas and reward
        /// properties taken from the top level of the response. It returns null when required data
        /// is missing.
        /// </summary>
        private MELROREN.Model.OnlinePlayer CreateOpponent(GSData scriptData, int trophiesDeltaWin, int trophiesDeltaLose, BattleRewardProperties rewardProperties)
        {
            var displayName = scriptData.GetString(DisplayNameJsonKey);
            var trophiesValue = scriptData.GetLong(TrophiesJsonKey);
            var levelValue = scriptData.GetLong(LevelJsonKey);

            // A missing level defaults to 1. A missing name, trophies or deck is not defaulted.
            var level = levelValue.HasValue ? levelValue.Value : 1;

            var deckValue = scriptData.GetGSData(DeckJsonKey);

            // If one of those is null, we can be sure the data is corrupted!
            bool requiredDataAvailable = !string.IsNullOrEmpty(displayName) && trophiesValue.HasValue && deckValue != null && deckValue.BaseData.Count > 0;

            // A deck object with zero entries counts as missing, just like a null one.
            if(!requiredDataAvailable)
            {
                return null;
            }

            // The deck is converted back from GSData. The level and trophy counts are narrowed
            // from long to int.
            return MELROREN.Model.OnlinePlayer.Create(GSDataToBattleDeck(deckValue),
                                       (int)level,
                                       displayName,
                                       (int)trophiesValue.Value,
                                       trophiesDeltaWin,
                                       trophiesDeltaLose,
                                       rewardProperties);
        }

        /// <summary>
        /// Runs after both login and registration. Tournament and match data from a previous
        /// session are dropped, while StateAvailable keeps its value.
        /// </summary>
        private void OnLoggedIn()
        {
            CurrentTournament = null;
            CurrentMatch = null;
        }

        /// <summary>
        /// Returns false after it has already fired the error callback, so callers must not fire
        /// the callback again. On true, firing the callback is left to the caller.
        /// </summary>
        private bool GetTournament(GSData stateData, Action<Result> callback)
        {
            try
            {
                CurrentTournament = new Tournament(stateData);
            }
            catch (InvalidJsonException e)
            {
                // Logs the message and stack trace of the InvalidJsonException thrown by the
                // Tournament constructor.
                Debug.LogError(string.Format("{0}\n\n{1}", e.Message, e.StackTrace));

                // Special type of error since this should never happen - It happened! :)
                CurrentTournament = null;

                Utilities.EventTools.Fire(callback, new Result(GSError.Other));
                return false;
            }

            // CurrentTournament now holds the newly parsed state and replaces any earlier one.
            return true;
        }

        #endregion
    }
}
