/*
 * Shared plumbing for the GameSparks controllers: a common request timeout, the Unix epoch for
 * server timestamps, and a result type carrying a GSError. Helpers map error responses to GSError,
 * log them, and convert battle decks to and from GSData keyed by card name.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Utilities;
using UnityEngine;

namespace GameSparks
{
    public class GameSparksControllerBase
    {
        /// <summary>
        /// Static and mutable, so changing it affects every controller's later requests and the
        /// authenticator's pruning of stale requests.
        /// </summary>
        public static int RequestTimeoutSeconds = 10;
        
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public class Result
        {
            public Result(GSError error)
            {
                Error = error;
            }
			
            public GSError Error
            {
                get; private set;
            }

            public bool Success
            {
                get { return Error == GSError.None; }
            }
        }
        
        /// <summary>
        /// Checks known error fields in a fixed order and takes the first match; anything else maps
        /// to Other. Example: errors of DETAILS=UNRECOGNISED give InvalidUserOrPassword, and
        /// error=timeout gives NoConnection.
        /// </summary>
        protected Result FormulateResult(GSTypedResponse response)
        {
            if (!response.HasErrors)
                return new Result(GSError.None);
            
            GSError error = GSError.Other;
            if (response.Errors.ContainsKey("USERNAME") && response.Errors.GetString("USERNAME") == "TAKEN")
            {
                error = GSError.UsernameTaken;
            }
            else if (response.Errors.ContainsKey("DETAILS") && response.Errors.GetString("DETAILS") == "UNRECOGNISED")
            {
                error = GSError.InvalidUserOrPassword;
            }
            else if ((response.Errors.ContainsKey("leaderboardShortCode") && response.Errors.GetString("leaderboardShortCode") == "NO_ENTRY") ||
                     (response.Errors.ContainsKey("LeaderboardShortCode") && response.Errors.GetString("LeaderboardShortCode") == "NO_ENTRY"))
            {
                // Both capitalisations of the leaderboard key are accepted.
                error = GSError.NoLeaderboardEntry;
            }
            else if (response.Errors.ContainsKey("FriendCode") &&
                     (response.Errors.GetString("FriendCode") == "INVALID" || response.Errors.GetString("FriendCode") == "IS_SELF"))
            {
                error = GSError.InvalidFriendCode;
            }
            else if (response.Errors.ContainsKey("error") && response.Errors.GetString("error") == "timeout")
            {
                error = GSError.NoConnection;
            }
            return new Result(error);
        }

        protected void LogErrors(GSTypedResponse response)
        {
            if (response.HasErrors)
            {
                Debug.LogErrorFormat("[GS] Received reponse with error:\n{0}", response.Errors.JSON);
            }
        }
        
        /// <summary>
        /// Stores each card as one entry mapping its name to its level.
        /// </summary>
        protected static GSData BattleDeckToGSData(BattleDeck deck)
        {
            GSData data = new GSData();
            foreach (var card in deck)
            {
                data.BaseData.Add(card.Name, card.Level);
            }
            
            return data;
        }

        public class InvalidJsonException : Exception
        {
            public InvalidJsonException(string json, string message) : base(string.Format("Encountered invalid JSON:{0}\n\nJSON:\n{1}", message, json))
            { }
        }

        /// <summary>
        /// Keys that are not known card names, or whose value cannot be read as an int, are
        /// skipped, so the deck may hold fewer cards than the data has entries.
        /// </summary>
        protected static BattleDeck GSDataToBattleDeck(GSData data)
        {
            List<string> allCardNames = CardProperties.AllCardNames;
            BattleDeck returnDeck = new BattleDeck();
            foreach (var key in data.BaseData.Keys)
            {
                if (allCardNames.Contains(key))
                {
                    int? level = data.GetInt(key);
                    if (level != null)
                    {
                        PlayerCard playerCard = new PlayerCard(key);
                        playerCard.SetLevel(level.GetValueOrDefault());
                        returnDeck.Add(playerCard);
                    }
                }
            }
            return returnDeck;
        }

    }
}
