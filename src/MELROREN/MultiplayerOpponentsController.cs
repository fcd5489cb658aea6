/*
 * Fetches a pool of online opponents from the web service and hands them out one at a time for
 * battles. RetrievePlayersFromServer first uploads the game stats, and only after that succeeds
 * does it download the user props. It stores those props on the web controller and parses them
 * into OnlinePlayer objects. BattleRandomPlayer then draws and removes opponents until the pool is
 * empty or is downloaded again. Delete sets a flag that makes any pending server response be
 * ignored.
 */
using System.Collections.Generic;
using IXBERO.Core.Utilities;
using MELROREN.Model;
using MELROREN.Webservice;
using UnityEngine;

namespace MELROREN.Controller
{
    public class MultiplayerOpponentsController : IController
    {
        #region Inner Types

        public delegate void PlayerRetrievalCallback(bool success);

        #endregion

        #region Constants

        private const string TotalOpponentsKey = "totalOpponents";

        private const string OpponentKeyFormat = "opponent[{0}]";

        private const string NameKeyFormat = "{0}.name";
        private const string TrophiesKeyFormat = "{0}.trophies";
        private const string TrophiesDeltaWinKeyFormat = "{0}.trophiesDeltaWin";
        private const string TrophiesDeltaLoseKeyFormat = "{0}.trophiesDeltaLost";
        private const string LevelKeyFormat = "{0}.xp_level";
        private const string DeckKeyFormat = "{0}.battle_deck";

        #endregion
        
        private List<OnlinePlayer> _availableOpponents = new List<OnlinePlayer>();

        /// <summary>
        /// Set by Delete and checked in both asynchronous responses, so a deleted controller
        /// neither changes its pool nor calls the caller's callback.
        /// </summary>
        private bool _destroyed;

        #region Properties

        public bool HasPlayersAvailable
        {
            get { return _availableOpponents.Count != 0; }
        }

        /// <summary>
        /// A read-only view over the live list, so it reflects later draws and refills while
        /// callers cannot modify the pool.
        /// </summary>
        public IList<OnlinePlayer> AvailableOpponents
        {
            get { return _availableOpponents.AsReadOnly(); }
        }

        #endregion

        #region IController implementation

        public void Delete()
        {
            _destroyed = true;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// The callback gets false when the web client is unavailable or the stats upload fails,
        /// and otherwise the success flag of the props download. It is not called at all if Delete
        /// runs before a response arrives.
        /// </summary>
        public void RetrievePlayersFromServer(PlayerRetrievalCallback callback = null)
        {
            if (!MonoBehaviourSingleton<WebClient>.IsAvailable)
            {
                if (callback != null)
                {
                    callback.Invoke(false);
                }
                
                return;
            }
            
            WebClient.Instance.SendPlayerData(
                RootController.Instance.GameStats.ToStringStringDictionary(), 
                res =>
                {
                    if (_destroyed)
                    {
                        return;
                    }
                    
                    if (res.Success)
                    {
                        WebClient.Instance.DownloadUserProps((result, props) =>
                        {
                            if (_destroyed)
                            {
                                return;
                            }
                            
                            if (!result.Success)
                            {
                                Debug.LogErrorFormat("Error downloading user props: {0}", result.Response);
                            }
                            else
                            {
                                // RateGameController reads its token fields from this stored
                                // response.
                                RootController.Instance.WebController.LastUserPropsResponse = props;
                                ReadOpponents(props);
                            }
                            
                            if (callback != null)
                            {
                                callback.Invoke(result.Success);
                            }
                        });
                    }
                    else
                    {
                        Debug.LogError("Unable to send statistics. Not retrieving tournament opponents. Response: " + res.Response);
                        if (callback != null)
                        {
                            callback.Invoke(false);
                        }
                    }
                });
        }

        public OnlinePlayer BattleRandomPlayer()
        {
            if (!HasPlayersAvailable)
            {
                return null;
            }

            // Removing the drawn opponent keeps the same player from being offered twice until the
            // pool is downloaded again. An empty pool yields null.
            var opponent = _availableOpponents.PickRandom();
            _availableOpponents.Remove(opponent);
            
            return opponent;
        }

        public void ClearOpponentCache()
        {
            _availableOpponents.Clear();
        }

        /// <summary>
        /// Replaces the pool with the opponents described in props. A missing or non-numeric total
        /// parses as 0 and leaves the pool empty. Each index below the total must have all six
        /// keys, built like opponent[0].name, opponent[0].xp_level and opponent[0].battle_deck. The
        /// level and trophy values must be integers, because they are read with the indexer and
        /// int.Parse.
        /// </summary>
        private void ReadOpponents(Dictionary<string, string> props)
        {
            _availableOpponents.Clear();
            int total;
            string totalText;
            props.TryGetValue(TotalOpponentsKey, out totalText);
            int.TryParse(totalText, out total);
            for (int i = 0; i < total; ++i)
            {
                string opponentKey = string.Format(OpponentKeyFormat, i);
                List<PlayerCard> deck;
                CreateDeckFromProps(props[string.Format(DeckKeyFormat, opponentKey)], out deck);
                _availableOpponents.Add(OnlinePlayer.Create(deck,
                    int.Parse(props[string.Format(LevelKeyFormat, opponentKey)]),
                    props[string.Format(NameKeyFormat, opponentKey)],
                    int.Parse(props[string.Format(TrophiesKeyFormat, opponentKey)]),
                    int.Parse(props[string.Format(TrophiesDeltaWinKeyFormat, opponentKey)]),
                    int.Parse(props[string.Format(TrophiesDeltaLoseKeyFormat, opponentKey)]),
                    null));
            }
        }

        /// <summary>
        /// Parses a comma-separated list of name:level pairs into cards with their levels set.
        /// Empty entries are dropped. An entry that lacks exactly two colon-separated parts, or has
        /// a non-integer level, is logged and skipped. For example, "a:3,,b:x,c:2" yields a at
        /// level 3 and c at level 2. The return value is always true.
        /// </summary>
        private bool CreateDeckFromProps(string props, out List<PlayerCard> deck)
        {
            deck = new List<PlayerCard>();
            var cardsProps = props.Split(new[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < cardsProps.Length; ++i)
            {
                var cardProps = cardsProps[i].Split(new[]{ ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (cardProps.Length != 2)
                {
                    UnityEngine.Debug.LogErrorFormat("Can't parse the following props into a card: {0}", props);
                    continue;
                }

                int level;
                if (!int.TryParse(cardProps[1], out level))
                {
                    UnityEngine.Debug.LogErrorFormat(
                        "Can't parse the level of the following card props into an int: {0}", props);
                    continue;
                }
                
                PlayerCard card = new PlayerCard(cardProps[0]);
                card.SetLevel(level);
                deck.Add(card);
            }

            return true;
        }

        #endregion
    }
}
