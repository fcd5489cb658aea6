/*
 * Sends card-related feed events to GameSparks and turns incoming feed entries into typed objects.
 * Most Notify methods return with a warning when not logged in. Each one builds a durable
 * LogEventRequest with a timeout inside Authenticator.TryAuthenticated, and logs failures through
 * FormulateResult and LogErrors. Card requests are also tracked locally: NotifyCardRequested
 * raises PendingRequestResponse until its response arrives, then adds the new CardRequestEntry to
 * FriendsFeedCache and RequestCache. GetUnclaimedRequests and CanDonate later read that cache
 * together with the limits in CardRequestProperties. CreateEntryFromType maps feed type strings to
 * the nested Entry classes, whose constructors throw when required fields are missing.
 */
#region

using System;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Track;
using MELROREN.Utilities;
using UnityEngine;

#endregion

namespace MELROREN.GameSparks
{
    public class MELRORENFeedController : FeedController
    {
        #region Constants

        /// <summary>
        /// JSON keys read from each entry's EntryData by the nested entry classes below.
        /// </summary>
        private const string CardNameJsonKey = @"CardName";
        private const string CardLevelJsonKey = @"CardLevel";
        private const string FoundInJsonKey = @"Source";
        private const string LeagueJsonKey = @"LeagueDisplayNumber";
        private const string AmountDonatedJsonKey = @"AmountDonated";
        private const string AmountNeededJsonKey = @"AmountNeeded";
        private const string RequestStatusJsonKey = @"RequestStatus";
        private const string DonatedDataJsonKey = @"DonatedData";
        private const string DonatedDataUserIdJsonKey = @"UserId";
        private const string DonatedDataAmountJsonKey = @"Amount";
        private const string TerritoryJsonKey = @"Territory";

        // Entry Types
        private const string CardRequestType = @"CardRequest";
        private const string CardUpgradeType = @"CardUpgrade";
        private const string CardUnlockType = @"CardUnlock";
        private const string LeagueIncreaseType = @"TournamentLeague";
        private const string BossBattleWonType = @"BossBattleWon";

        #endregion

        public MELRORENFeedController(GameSparksAuthenticator authenticator)
            : base(authenticator)
        {
        }

        /// <summary>
        /// Set to true just before a card request is sent and set back to false only in that
        /// request's response callback. It is never set if the login or card check returns early.
        /// </summary>
        public bool PendingRequestResponse { get; private set; }

        #region Feed Data

        /// <summary>
        /// Fire-and-forget: a failed response is only logged, and nothing is reported back to the
        /// caller.
        /// </summary>
        public void NotifyCardUpgraded(string cardName, long cardLevel)
        {
            if(!Authenticator.IsLoggedIn)
            {
                Debug.LogWarning("Shouldn't call NotifyCardUpgraded when not logged in.");
                return;
            }

            Authenticator.TryAuthenticated(
                                           () =>
                                           {
                                               new LogEventRequest_CardUpgraded().SetMaxResponseTimeInSeconds(GameSparksControllerBase.RequestTimeoutSeconds)
                                                                                 .Set_CardName(cardName)
                                                                                 .Set_CardLevel(cardLevel)
                                                                                 .SetDurable(true)
                                                                                 .Send(response =>
                                                                                       {
                                                                                           GameSparksControllerBase.Result result = FormulateResult(response);
                                                                                           if(!result.Success)
                                                                                           {
                                                                                               LogErrors(response);
                                                                                           }
                                                                                       });
                                           });
        }

        /// <summary>
        /// Works like NotifyCardUpgraded. The source enum is sent through the Set_Source extension,
        /// which converts it to its numeric string.
        /// </summary>
        public void NotifyCardUnlocked(string cardName, CardFoundSource source)
        {
            if(!Authenticator.IsLoggedIn)
            {
                Debug.LogWarning("Shouldn't call NotifyCardUpgraded when not logged in.");
                return;
            }

            Authenticator.TryAuthenticated(
                                           () =>
                                           {
                                               new LogEventRequest_CardUnlocked().SetMaxResponseTimeInSeconds(GameSparksControllerBase.RequestTimeoutSeconds)
                                                                                 .Set_CardName(cardName)
                                                                                 .Set_Source(source)
                                                                                 .SetDurable(true)
                                                                                 .Send(response =>
                                                                                       {
                                                                                           GameSparksControllerBase.Result result = FormulateResult(response);
                                                                                           if(!result.Success)
                                                                                           {
                                                                                               LogErrors(response);
                                                                                           }
                                                                                       });
                                           });
        }

        /// <summary>
        /// The amount asked for is the rarity limit from CardRequestProperties, computed before
        /// sending. The callback fires after every response, success or failure, but never when the
        /// login or card check returns early.
        /// </summary>
        public void NotifyCardRequested(string cardName, Action callback)
        {
            if(!Authenticator.IsLoggedIn)
            {
                Debug.LogWarning("Shouldn't call NotifyCardUpgraded when not logged in.");
                return;
            }

            PlayerCard card = RootController.Instance.Player.FoundCardCollection.Find(x => x.Name == cardName);
            if(card == null)
            {
                Debug.LogErrorFormat("Card '{0}' does not exist in FoundCardCollection.", cardName);
                return;
            }

            // Raised before the asynchronous send so other code can tell that a request is in
            // flight; the response callback clears it.
            PendingRequestResponse = true;
            int amountNeeded = GetMaxRequestAmount(card);
            Authenticator.TryAuthenticated(
                                           () =>
                                           {
                                               new LogEventRequest_CardRequested().SetMaxResponseTimeInSeconds(GameSparksControllerBase.RequestTimeoutSeconds)
                                                                                  .Set_CardName(cardName)
                                                                                  .Set_AmountNeeded(amountNeeded)
                                                                                  .SetDurable(true)
                                                                                  .Send(response =>
                                                                                        {
                                                                                            GameSparksControllerBase.Result result = FormulateResult(response);
                                                                                            PendingRequestResponse = false;
                                                                                            if(!result.Success)
                                                                                            {
                                                                                                LogErrors(response);
                                                                                            }

                                                                                            // The tracking event is sent whether or not the
                                                                                            // request succeeded.
                                                                                            MonoBehaviourSingleton<Tracking>.Instance.TrackEvent(new EventBuilder(EventIDs.FeedCardRequested)
                                                                                                                                     .FormatAction(card.Rarity)
                                                                                                                                     .FormatLabel(cardName));
                                                                                            if(result.Success)
                                                                                            {
                                                                                                // On success, the server's "data" object becomes a
                                                                                                // local CardRequestEntry in both caches. This makes
                                                                                                // the new request visible to GetUnclaimedRequests
                                                                                                // and to the feed without a refresh.
                                                                                                CardRequestEntry entry = new CardRequestEntry(response.ScriptData.GetGSData(@"data"));
                                                                                                FriendsFeedCache.Add(entry);
                                                                                                RequestCache.Add(entry);
                                                                                            }

                                                                                            EventTools.Fire(callback);
                                                                                        });
                                           });
        }

        /// <summary>
        /// Only the request id goes to the server. The card lookup happens after a successful
        /// response and is used only to fill the tracking event; a missing card just logs an error.
        /// </summary>
        public void NotifyCardDonated(string requestId, string cardName)
        {
            if(!Authenticator.IsLoggedIn)
            {
                Debug.LogWarning("Shouldn't call NotifyCardUpgraded when not logged in.");
                return;
            }

            Authenticator.TryAuthenticated(
                                           () =>
                                           {
                                               new LogEventRequest_CardDonated().SetMaxResponseTimeInSeconds(GameSparksControllerBase.RequestTimeoutSeconds)
                                                                                .Set_RequestId(requestId)
                                                                                .SetDurable(true)
                                                                                .Send(response =>
                                                                                      {
                                                                                          GameSparksControllerBase.Result result = FormulateResult(response);
                                                                                          if(!result.Success)
                                                                                          {
                                                                                              LogErrors(response);
                                                                                              return;
                                                                                          }

                                                                                          PlayerCard card = RootController.Instance.Player.FoundCardCollection.Find(x => x.Name == cardName);
                                                                                          if(card == null)
                                                                                          {
                                                                                              Debug.LogErrorFormat("Card '{0}' does not exist in FoundCardCollection.", cardName);
                                                                                              return;
                                                                                          }

                                                                                          MonoBehaviourSingleton<Tracking>.Instance
                                                                                                                          .TrackEvent(new EventBuilder(EventIDs.FeedCardDonated).FormatAction(card.Rarity)
                                                                                                                                                                                .FormatLabel(cardName));
                                                                                      });
                                           });
        }

        /// <summary>
        /// Unlike the other Notify methods, this one has no login check. The callback always
        /// receives the result, so the caller learns about failures. The ids are wrapped as
        /// {"RequestIds": [...]} by CardRequestIdsData.
        /// </summary>
        public void NotifyCardRequestsClaimed(List<string> requestIds, Action<GameSparksControllerBase.Result> callback)
        {
            Authenticator.TryAuthenticated(
                                           () =>
                                           {
                                               new LogEventRequest_CardRequestsClaimed().SetMaxQueueTimeInSeconds(GameSparksControllerBase.RequestTimeoutSeconds)
                                                                                        .Set_RequestIds(new CardRequestIdsData(requestIds).GSData)
                                                                                        .SetDurable(true)
                                                                                        .Send(response =>
                                                                                              {
                                                                                                  GameSparksControllerBase.Result result = FormulateResult(response);
                                                                                                  if(!result.Success)
                                                                                                  {
                                                                                                      LogErrors(response);
                                                                                                  }

                                                                                                  EventTools.Fire(callback, result);
                                                                                              });
                                           });
        }
        
        #endregion

        #region Card Request Actions

        /// <summary>
        /// Builds a new CardRequestProperties on each call and reads the request limit for the
        /// card's rarity.
        /// </summary>
        private int GetMaxRequestAmount(PlayerCard card)
        {
            CardRequestProperties gsProperties = new CardRequestProperties();
            return gsProperties.MaxRequestForRarity(card.Rarity);
        }

        /// <summary>
        /// Collects requests that are Open, have at least one donation, and are either filled or
        /// older than TimeToLive. Each one collected is marked Claimed, so a second call does not
        /// return it again. Example: a request needing 10 with 4 donated is returned once its age
        /// passes TimeToLive; with 0 donated it is never returned.
        /// </summary>
        public List<string> GetUnclaimedRequests()
        {
            List<string> unclaimedRequestIds = new List<string>();
            CardRequestProperties requestProperties = new CardRequestProperties();
            for(int i = 0; i < RequestCache.Count; i++)
            {
                // Every item in RequestCache must be a CardRequestEntry for this cast to succeed.
                CardRequestEntry request = (CardRequestEntry)RequestCache[i];

                bool isOpenRequest = request.Status == CardRequestEntry.RequestStatus.Open;
                // Age is measured in UTC against the entry's creation time and compared in seconds
                // with the configured time to live.
                bool isRequestElapsed = DateTime.UtcNow.Subtract(request.TimeCreatedUtc).TotalSeconds > requestProperties.TimeToLive.TotalSeconds;
                bool isDonated = (request.AmountDonated > 0);
                bool isFilled = (request.AmountDonated >= request.AmountNeeded);

                if(isOpenRequest && isDonated)
                {
                    if(isRequestElapsed || isFilled)
                    {
                        unclaimedRequestIds.Add(request.EntryId);
                        request.Status = CardRequestEntry.RequestStatus.Claimed;
                    }
                }
            }

            return unclaimedRequestIds;
        }

        /// <summary>
        /// A player may donate only to someone else's request that is unexpired and not yet filled,
        /// while under the per-rarity donation limit and holding a card Progress of at least 2.
        /// Example: with a limit of 2 and 2 already given by this user, canDonate is false.
        /// </summary>
        public bool CanDonate(CardRequestEntry data)
        {
            PlayerCard playerCard = RootController.Instance.Player.FoundCardCollection.Find(x => x.Name == data.CardName);
            if(playerCard == null)
            {
                return false;
            }

            var requestProperties = new CardRequestProperties();
            int maxDonation = requestProperties.MaxDonateForRarity(playerCard.Rarity);
            // Counts only what this user has given to this request, using the local donor list
            // that OnCardDonated keeps up to date.
            int alreadyDonated = data.AmountDonatedByPlayerId(Authenticator.UserId);

            bool canDonate = maxDonation > alreadyDonated;
            bool filled = data.AmountDonated >= data.AmountNeeded;
            bool enoughCards = (playerCard.Progress - 1) > 0;
            bool ownRequest = data.UserId == Authenticator.UserId;
            bool requestExpired = DateTime.UtcNow.Subtract(data.TimeCreatedUtc).TotalSeconds > requestProperties.TimeToLive.TotalSeconds;

            return !ownRequest && !requestExpired && !filled && canDonate && enoughCards;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Sends the enum's numeric value as text; for example, a source with value 3 becomes "3".
        /// </summary>
        public static string CardFoundSourceToString(CardFoundSource source)
        {
            return ((int)source).ToString();
        }

        /// <summary>
        /// A non-numeric string logs an error and yields CardFoundSource.Undefined; a numeric
        /// string is cast directly to the enum.
        /// </summary>
        public static CardFoundSource CardFoundSourceFromString(string str)
        {
            int numericalValue;
            if(!int.TryParse(str, out numericalValue))
            {
                Debug.LogErrorFormat("Can't convert '{0}' to a valid CardFoundSource.", str);
                return CardFoundSource.Undefined;
            }

            try
            {
                return (CardFoundSource)numericalValue;
            }
            catch(InvalidCastException)
            {
                Debug.LogErrorFormat("Can't convert '{0}' to a valid CardFoundSource.", str);
                return CardFoundSource.Undefined;
            }
        }

        #endregion

        #region Feed Data classes

        /// <summary>
        /// The type string is trimmed, so surrounding whitespace still matches. Unknown types
        /// return null. An InvalidJsonException is logged and returns null, and an
        /// UnsupportedEntryException returns null silently. Any other exception, such as the
        /// IndexOutOfRangeException from BossBattleWonEntry, passes to the caller.
        /// </summary>
        protected override Entry CreateEntryFromType(string entryType, GSData scriptData)
        {
            string trimmedEntryType = entryType.Trim();
            try
            {
                switch(trimmedEntryType)
                {
                    case CardUpgradeType: return new CardUpgradeEntry(scriptData);
                    case CardUnlockType: return new CardUnlockEntry(scriptData);
                    case CardRequestType: return new CardRequestEntry(scriptData);
                    case LeagueIncreaseType: return new LeagueIncreaseEntry(scriptData);
                    case BossBattleWonType: return new BossBattleWonEntry(scriptData);
                }
            }
            catch(GameSparksControllerBase.InvalidJsonException ex)
            {
                Debug.LogErrorFormat("{0}: {1}\n\n{2}", nameof(GameSparksControllerBase.InvalidJsonException), ex.Message, ex.StackTrace);
            }
            catch(UnsupportedEntryException)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Needs a non-empty card name and a level. A card that CardProperties does not know throws
        /// UnsupportedEntryException, so CreateEntryFromType drops the entry without logging.
        /// </summary>
        public class CardUpgradeEntry : Entry
        {
            public CardUpgradeEntry(GSData scriptData)
                : base(scriptData)
            {
                string cardName = EntryData.GetString(CardNameJsonKey);
                long? cardLevel = EntryData.GetLong(CardLevelJsonKey);
                bool success = (!String.IsNullOrEmpty(cardName) && cardLevel != null);
                if(!success)
                {
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Can't parse the JSON to a class of type {GetType().Name}.");
                }

                CardName = cardName;
                CardLevel = cardLevel.Value;

                // The JSON check comes first, so a malformed entry is reported as invalid JSON
                // rather than as unsupported.
                CardProperties card = new CardProperties(CardName);
                if(!card.Exists)
                {
                    throw new UnsupportedEntryException();
                }
            }

            public string CardName { get; private set; }
            public long CardLevel { get; private set; }
        }

        /// <summary>
        /// The source is stored as a localization key. An unparseable source becomes the key for
        /// Undefined rather than failing the entry.
        /// </summary>
        public class CardUnlockEntry : Entry
        {
            public CardUnlockEntry(GSData scriptData)
                : base(scriptData)
            {
                string cardName = EntryData.GetString(CardNameJsonKey);
                string foundIn = EntryData.GetString(FoundInJsonKey);

                bool success = (!String.IsNullOrEmpty(cardName) && !String.IsNullOrEmpty(foundIn));
                if(!success)
                {
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Can't parse the JSON to a class of type {GetType().Name}.");
                }

                CardName = cardName;

                CardFoundSource source = CardFoundSourceFromString(foundIn);
                // The source string is parsed only after the emptiness check, so parsing never
                // sees an empty string.
                FoundInKey = CalrofenLocalizations.GetCardUnlockSourceKey(source);

                CardProperties card = new CardProperties(CardName);
                if(!card.Exists)
                {
                    throw new UnsupportedEntryException();
                }
            }

            public string CardName { get; private set; }
            public string FoundInKey { get; private set; }
        }

        /// <summary>
        /// Needs only the integer league display number; there are no further checks.
        /// </summary>
        public class LeagueIncreaseEntry : Entry
        {
            public LeagueIncreaseEntry(GSData scriptData)
                : base(scriptData)
            {
                int? league = EntryData.GetInt(LeagueJsonKey);
                bool success = league.HasValue;
                if(!success)
                {
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Can't parse the JSON to a class of type {GetType().Name}.");
                }

                LeagueDisplayNumber = league.Value;
            }

            public int LeagueDisplayNumber { get; private set; }
        }

        /// <summary>
        /// The server's territory number is 1-based, so Territory 1 maps to index 0. The card name
        /// is the FirstVictoryRewardCard of that territory's last checkpoint.
        /// </summary>
        public class BossBattleWonEntry : Entry
        {
            public BossBattleWonEntry(GSData scriptData)
                : base(scriptData)
            {
                int? territory = EntryData.GetInt(TerritoryJsonKey);
                bool success = territory.HasValue;
                if(!success)
                {
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Can't parse the JSON to a class of type {GetType().Name}.");
                }

                TerritoryIndex = territory.Value - 1;
                CampaignController campaignController = RootController.Instance.CampaignController;

                // An out-of-range index throws IndexOutOfRangeException. CreateEntryFromType does
                // not catch this, unlike the JSON errors.
                if(TerritoryIndex < 0 || TerritoryIndex >= campaignController.Territories.Count)
                {
                    throw new IndexOutOfRangeException($"Index {TerritoryIndex} is out of range of the Territories collection ({campaignController.Territories.Count})!");
                }

                TerritoryData territoryData = campaignController.Territories[TerritoryIndex];
                CheckpointData checkpointData = territoryData.Checkpoints[territoryData.Checkpoints.Count - 1];
                CardName = checkpointData.Properties.FirstVictoryRewardCard;
            }

            public int TerritoryIndex { get; private set; }
            public string CardName { get; private set; }
        }

        /// <summary>
        /// Unlike the other entries, this one is mutable: Status, AmountDonated and the donor list
        /// change locally after parsing.
        /// </summary>
        public class CardRequestEntry : Entry
        {
            public enum RequestStatus
            {
                Open,
                Claimed
            }

            /// <summary>
            /// One donor's running count. amount is a public field, so OnCardDonated can increment
            /// it in place inside the list.
            /// </summary>
            public class DonatedData
            {
                public DonatedData(string userId, int amount)
                {
                    UserId = userId;
                    this.amount = amount;
                }

                public string UserId { get; private set; }
                public int amount;
            }

            /// <summary>
            /// Public so that GetUnclaimedRequests can switch it to Claimed.
            /// </summary>
            public RequestStatus Status;
            private List<DonatedData> _donatedData;

            /// <summary>
            /// The card name, both amounts and the status are required. The donor list may be
            /// absent, which gives an empty list, but any malformed donor item throws.
            /// </summary>
            public CardRequestEntry(GSData scriptData)
                : base(scriptData)
            {
                string cardName = EntryData.GetString(CardNameJsonKey);
                long? amountDonated = EntryData.GetLong(AmountDonatedJsonKey);
                long? amountNeeded = EntryData.GetLong(AmountNeededJsonKey);
                // Parsed before the success check, so a bad donor item throws before the other
                // fields are checked.
                List<DonatedData> donatedData = GetDonatedData(EntryData.GetGSDataList(DonatedDataJsonKey));
                string requestStatus = EntryData.GetString(RequestStatusJsonKey);

                bool success = (!String.IsNullOrEmpty(cardName) && amountDonated != null && amountNeeded != null && !String.IsNullOrEmpty(requestStatus));
                if(!success)
                {
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Can't parse the JSON to a class of type {GetType().Name}.");
                }

                CardName = cardName;
                AmountNeeded = amountNeeded.Value;
                AmountDonated = amountDonated.Value;
                _donatedData = donatedData;

                try
                {
                    // The status text must match an enum name; "Open" and "Claimed" parse. Any
                    // other text is logged and rethrown as InvalidJsonException.
                    Status = (RequestStatus)Enum.Parse(typeof(RequestStatus), requestStatus);
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                    throw new GameSparksControllerBase.InvalidJsonException(scriptData.JSON, $"Encountered invalid value at field {RequestStatusJsonKey} when parsing entry of type {typeof(CardRequestEntry)}.");
                }

                CardProperties card = new CardProperties(CardName);
                if(!card.Exists)
                {
                    throw new UnsupportedEntryException();
                }
            }

            public string CardName { get; private set; }
            public long AmountDonated { get; private set; }
            public long AmountNeeded { get; private set; }

            /// <summary>
            /// A null list yields an empty list. Any item missing a user id or amount fails the
            /// whole entry.
            /// </summary>
            private List<DonatedData> GetDonatedData(List<GSData> data)
            {
                List<DonatedData> list = new List<DonatedData>();
                if(data != null)
                {
                    for(int i = 0, c = data.Count; i < c; ++i)
                    {
                        GSData entry = data[i];
                        string userId = entry.GetString(DonatedDataUserIdJsonKey);
                        int? amount = entry.GetInt(DonatedDataAmountJsonKey);

                        bool success = (!String.IsNullOrEmpty(userId) && amount != null);
                        if(!success)
                        {
                            throw new GameSparksControllerBase.InvalidJsonException(data.ToString(), $"Can't parse the JSON to a class of type {GetType().Name}.");
                        }

                        DonatedData donatedData = new DonatedData(userId, amount.Value);
                        list.Add(donatedData);
                    }
                }

                return list;
            }

            /// <summary>
            /// Updates only local state: the total goes up by one, and so does this donor's count.
            /// Example: with donors [A:2], OnCardDonated("B") raises AmountDonated by 1 and leaves
            /// [A:2, B:1].
            /// </summary>
            public void OnCardDonated(string userId)
            {
                AmountDonated++;
                int index = _donatedData.FindIndex(x => x.UserId == userId);
                if(index < 0)
                {
                    _donatedData.Add(new DonatedData(userId, 1));
                }
                else
                {
                    _donatedData[index].amount++;
                }
            }

            /// <summary>
            /// Linear search that returns the first matching donor's count, or 0 for a user who has
            /// not donated.
            /// </summary>
            public int AmountDonatedByPlayerId(string userId)
            {
                for(int i = 0; i < _donatedData.Count; i++)
                {
                    DonatedData entry = _donatedData[i];
                    if(entry.UserId == userId)
                    {
                        return entry.amount;
                    }
                }

                return 0;
            }

        }

        /// <summary>
        /// Wraps the ids as a GSData object {"RequestIds": ids}, which is passed as the RequestIds
        /// attribute of the claim event.
        /// </summary>
        private class CardRequestIdsData
        {
            private const string RequestIdsJsonKey = @"RequestIds";


            public CardRequestIdsData(IEnumerable<string> requestIds)
            {
                Dictionary<string, object> list = new Dictionary<string, object>()
                                                  {
                                                      { RequestIdsJsonKey, requestIds }
                                                  };
                GSData = new GSData(list);
            }

            public GSData GSData { get; private set; }

        }

        #endregion
    }

    /// <summary>
    /// Lets callers pass the enum; the extension converts it to the numeric string expected by the
    /// string-typed Set_Source setter.
    /// </summary>
    public static class LogEventRequest_CardUnlocked_ExtensionMethods
    {
        public static LogEventRequest_CardUnlocked Set_Source(this LogEventRequest_CardUnlocked request, CardFoundSource source)
        {
            string sourceString = MELRORENFeedController.CardFoundSourceToString(source);
            if(sourceString != null)
            {
                request.Set_Source(sourceString);
            }

            return request;
        }
    }
}
