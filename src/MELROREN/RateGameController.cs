/*
 * Decides when the game may ask the player for a rating, and persists what that decision needs:
 * the tokens already seen, the last time the rating was asked, and whether a rating was given.
 * Tokens come from the user props that MultiplayerOpponentsController stores on the web
 * controller, so the token checks reflect the latest props download.
 */
using System;
using System.Collections.Generic;
using MELROREN.Properties;
using MELROREN.Utilities;

namespace MELROREN.Controller
{
    public class RateGameController : IController
    {
        private const string SeenTokensKey = "SeenTokens";
        private const string LastTimeRatingAskedKey = "LastTimeRatingAsked";
        private const string HasGivenRatingKey = "HasGivenRating";

        /// <summary>
        /// Five minutes. TimeBetweenRatingsDidElapse compares this with the time since
        /// LastTimeRatingAsked, which callers set.
        /// </summary>
        private static readonly TimeSpan MinimumTimeBetweenRateAlerts = TimeSpan.FromSeconds(300d);

        private List<string> _seenTokens = new List<string>();

        public RateGameController(Dictionary<string, object> storage)
        {
            Deserialize(storage);
        }

        public DateTime LastTimeRatingAsked { get; set; }

        public bool HasGivenRating { get; set; }
        
        public bool TimeBetweenRatingsDidElapse { get { return (DateTime.UtcNow - LastTimeRatingAsked) >= MinimumTimeBetweenRateAlerts; } }
        
        public void Delete()
        {
        }

        public Dictionary<string, object> Serialize()
        {
            var result = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(result, SeenTokensKey, StorageHelpers.SubList<string>.ToStorage(_seenTokens));
            // Stored as ticks, and Deserialize rebuilds the value as a UTC DateTime.
            StorageHelpers.DictionaryField.Set(result, LastTimeRatingAskedKey, LastTimeRatingAsked.Ticks);
            StorageHelpers.DictionaryField.Set(result, HasGivenRatingKey, HasGivenRating);
            return result;
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            _seenTokens = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, SeenTokensKey);
            // With no stored value the ticks default to 0, which is DateTime.MinValue, so the
            // five-minute wait counts as elapsed on first use.
            LastTimeRatingAsked = new DateTime(StorageHelpers.DictionaryField.Get(storage, 0L, LastTimeRatingAskedKey), DateTimeKind.Utc);
            HasGivenRating = StorageHelpers.DictionaryField.Get(storage, false, HasGivenRatingKey);
        }

        public bool MayShowRatingPopup()
        {
            return (!HasGivenRating) && TimeBetweenRatingsDidElapse && HasTokensToConsume();
        }

        /// <summary>
        /// A token counts when it is neither in the seen list nor equal to adjust_registered_token.
        /// If that key is missing, the registered token stays null and excludes nothing. For
        /// example, parsed tokens [a, b, c] with seen [a] and registered b give true because of c.
        /// The result is false when adjust_tokens is absent.
        /// </summary>
        public bool HasTokensToConsume()
        {
            Dictionary<string, string> dictionary = RootController.Instance.WebController.LastUserPropsResponse;
            
            if (!dictionary.ContainsKey("adjust_tokens"))
            {
                return false;
            }

            string registeredToken;
            dictionary.TryGetValue("adjust_registered_token", out registeredToken);
            
            var list = new List<string>(Parser.ParseCSV(dictionary["adjust_tokens"], false));
            int i = 0;
            
            while (i < list.Count)
            {
                string text = list[i];
                
                if (!_seenTokens.Contains(text) && !text.Equals(registeredToken))
                {
                    return true;
                }
                
                i++;
            }
            
            return false;
        }

        /// <summary>
        /// Applies the same filter as HasTokensToConsume and marks each passing token as seen, so
        /// that method then returns false for the same props. In the example above, only c is
        /// added.
        /// </summary>
        public void ConsumeAllTokens()
        {
            Dictionary<string, string> dictionary = RootController.Instance.WebController.LastUserPropsResponse;
            
            if (!dictionary.ContainsKey("adjust_tokens"))
            {
                return;
            }

            string registeredToken;
            dictionary.TryGetValue("adjust_registered_token", out registeredToken);
            
            var list = new List<string>(Parser.ParseCSV(dictionary["adjust_tokens"], false));
            
            for (int i = 0; i < list.Count; i++)
            {
                string text = list[i];
                
                if (!_seenTokens.Contains(text) && !text.Equals(registeredToken))
                {
                    _seenTokens.Add(text);
                }
            }
        }
    }
}
