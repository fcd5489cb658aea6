/*
 * Builds and holds the GameSparks sub-controllers and persists the ones that keep state. Each
 * stateful controller gets its own sub-dictionary of the storage, fetched under a constant key,
 * and Serialize writes that controller's output back under the same key. The authenticator is
 * created first because the friends, feed and leaderboards controllers all receive it in their
 * constructors.
 */
using System.Collections.Generic;
using GameSparks;
using MELROREN.GameSparks;

namespace MELROREN.Controller
{
    public class GameSparksControllerForever : GameSparksControllerBase, IController
    {
        #region Public Interface

        public GameSparksAuthenticator Authenticator { get; private set; }

        public LeaderboardsController LeaderboardsController { get; private set; }

        public MELRORENFeedController FeedController { get; private set; }

        public GameSparksPropertiesController PropertiesController { get; private set; }

        public FriendsController FriendsController { get; private set; }

        public bool HasInitializedConnection
        {
            get
            {
                // Reads GameSparks SDK availability directly; this class keeps no connection state
                // of its own.
                return global::GameSparks.Core.GS.Available;
            }
        }

        public GameSparksControllerForever(Dictionary <string, object> storage)
        {
            Deserialize(storage);
        }

        #endregion

        #region Private Interface

        const string AuthenticatorKey = "Authenticator";

        const string PropertiesControllerKey = "PropertiesController";

        const string FriendsControllerKey = "FriendsController";

        private void Deserialize(Dictionary<string, object> storage)
        {
            Authenticator = new GameSparksAuthenticator(StorageHelpers.SubDictionary.GetOrCreate(storage, AuthenticatorKey));

            PropertiesController = new GameSparksPropertiesController(StorageHelpers.SubDictionary.GetOrCreate(storage, PropertiesControllerKey));

            FriendsController = new FriendsController(StorageHelpers.SubDictionary.GetOrCreate(storage, FriendsControllerKey), Authenticator);

            // The feed and leaderboards controllers get no storage, and Serialize does not save
            // them.
            FeedController = new MELRORENFeedController(Authenticator);

            LeaderboardsController = new LeaderboardsController(Authenticator);
        }

        #endregion

        #region IController implementation

        public Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> result = new Dictionary <string, object>();

            StorageHelpers.DictionaryField.Set(result, AuthenticatorKey, Authenticator.Serialize());

            StorageHelpers.DictionaryField.Set(result, PropertiesControllerKey, PropertiesController.Serialize());

            StorageHelpers.DictionaryField.Set(result, FriendsControllerKey, FriendsController.Serialize());

            return result;
        }

        /// <summary>
        /// Calls Delete on the authenticator, properties and feed controllers in that order; the
        /// friends and leaderboards controllers are not touched here.
        /// </summary>
        public void Delete()
        {
            Authenticator.Delete();
            PropertiesController.Delete();
            FeedController.Delete();
        }

        #endregion
    }
}
