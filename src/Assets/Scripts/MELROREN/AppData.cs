/*
 * Holds the build-time settings for one variant of the game: which app variant it is, its title,
 * per-platform ad-network and API identifiers, store and community pages, and a store id taken
 * from the running application's identifier.
 */
using UnityEngine;


namespace Assets.Scripts.MELROREN
{
    public static class AppData
    {
        public enum AppIdentifier
        {
            CALROFEN,
            BACS,
            DAFA,
            DADA
        }

        /// <summary>
        /// Because this is const, every reference is compiled in at the point of use, so switching
        /// variant means changing it here and rebuilding.
        /// </summary>
        public const AppIdentifier Identifier = AppIdentifier.BACS;
        public const string GameTitle = "Battle Cards Savage Heroes MELROREN";
        public const string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";
        public const string VungleIdAndroid = "YOUR_VUNGLE_ANDROID_APP_ID";
        public const string VungleIdIOS = "YOUR_VUNGLE_IOS_APP_ID";
        public const string GameFacebookURL = "https://www.facebook.com/example-card-games/";
        public const string GameTwitterURL = "https://twitter.com/example_card_games";
        public const string APIDomainAndroid = "https://gamesapi.cardgames.example/calrofen-loc/";
        public const string APIDomainIOS = "https://gamesapi.cardgames.example/calrofen-loc-ios/";
        public const string ObneVexCalrofenStoreIndependendUrl = "https://www.cardgames.example/games/battle-cards-savage-heroes-melroren/";
        public const string ObneVexForumURL = "https://forums.cardgames.example/forum/games/deck-adventures-wild-arena/battle-cards-savage-heroes";

        public const string AdColonyAppId = "YOUR_ADCOLONY_APP_ID";
        public const string AdColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";

        /// <summary>
        /// Unlike the constants, these are read when the class is first used at runtime; StoreId
        /// must stay declared after PackageName, because static initializers run in textual order
        /// and reordering would leave it null.
        /// </summary>
        private static readonly string PackageName = Application.identifier;
        public static readonly string StoreId = PackageName;
    }
}
