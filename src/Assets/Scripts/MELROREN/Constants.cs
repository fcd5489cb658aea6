/*
 * Gathers the game's shared settings in one class: scene names, battle and deck sizes, timing
 * limits, card sprite regions, layer numbers and outbound link targets. Const members are compiled
 * into each caller. The static readonly members are computed when the class is first initialized,
 * because layer lookups, rectangles and the formatted store link cannot be const.
 */
using UnityEngine;
using Assets.Scripts.MELROREN;

namespace MELROREN
{
	public class Constants
	{
		public const string SCENE_SPLASHSCREEN = "SparklingSplashScreen";
		public const string SCENE_RESTART = "Restart";
		public const string SCENE_FIRST = "First";
		public const string SCENE_WORLDMAP = "WorldMap";
		public const string SCENE_ENDURANCE = "EnduranceMode";
		public const string SCENE_MAIN = "Main";
		public const string SCENE_BATTLE = "BattleView";
		public const string SCENE_LOCKED_GAME = "LockedGameView";
		public const string SCENE_INTRO_VIDEO = "IntroVideo";

		public const string GameSparksPropertiesName = "gamesparks";
		public const string EdwinServerPropertiesName = "sparksoc";
		public const string WorldMapPropertiesLocation = "Balancing/worldmap.properties";

		public const float DoubleTapTime = 0.25f;

		public const int BattleDeckSize = 8;
		public const int PlayerHandSize = 4;
		public const int AiHandSize = 2;
		public const int TableDeckSize = 3;
		public const int BattleMaxEnergy = 10;
		public const float EnergizeRegenerationFactor = 2;

		public const int TournamentCardRewardCount = 3;
		public const int TournamentCoinRewardCount = 1;

		public const int NewPlayerCardCount = 8;
		public const int NewPlayerCardUnlockTerritory = 1;

		public const float BattleCardDeathAnimationTimeInSeconds = 1.93f;
		public const float BattleStartTimerSeconds = 4.0f;

		public const string MatGrayscaleKeyword = "GRAYSCALE";
		public const string CardImagesDirectory = "CardTextures/";
		public const string CardHeadSpriteName = "Head";
		public const string CardFullSpriteName = "Full";

		/// <summary>
		/// 180 seconds is three minutes.
		/// </summary>
		public const int MinNotificationWaitTimeSeconds = 180;
		public const int CardPackSlots = 4;
		public const float CardPackDiscount = 0.5f;

		public const int DeckCount = 3;

		/// <summary>
		/// LayerMask.NameToLayer returns -1 when no layer has the given name, so both layers must
		/// exist in the project's layer settings.
		/// </summary>
		public static readonly int LayerDefault = LayerMask.NameToLayer("Default");
		public static readonly int LayerDraggedHandCard = LayerMask.NameToLayer("Dragged Hand Card");

		/// <summary>
		/// The whole card texture region, 512 by 512 from the origin. The head and full regions
		/// below lie inside it.
		/// </summary>
		public static readonly Rect CardSpriteRect = new Rect(0, 0, 512, 512);
		/// <summary>
		/// The head region spans x 0 to 175 and y 225 to 512 (225 + 287), so it reaches the top
		/// edge of the texture.
		/// </summary>
		public static readonly Rect CardHeadSpriteRect = new Rect(0, 225, 175, 287);
		/// <summary>
		/// The full-body region starts at x 177 and is 335 wide, so it ends at 512. This leaves a
		/// two-unit gap after the head region, which stops at 175.
		/// </summary>
		public static readonly Rect CardFullpriteRect = new Rect(177, 0, 335, 512);

		public const string VUNGLE_ID_ANDROID = "YOUR_VUNGLE_ANDROID_APP_ID";
		public const string VUNGLE_ID_IOS = "YOUR_VUNGLE_IOS_APP_ID";

		/// <summary>
		/// Static initializers run in textual order, so StoreId must stay above AppStoreURL. If it
		/// were moved below, the link would be formatted while StoreId is still null, and
		/// string.Format would insert an empty id.
		/// </summary>
		public static readonly string StoreId = AppData.StoreId;
		public static readonly string AppStoreURL = string.Format ("https://play.google.com/store/apps/details?id={0}", StoreId);

		public const float FetchPropertiesMinDelay = 1f;
		public const float FetchPropertiesMaxDelay = 300f;
		/// <summary>
		/// The prefix is 9 characters including its trailing dot, which matters to any code that
		/// cuts it off a key.
		/// </summary>
		public const string PROPERTY_FLAG = "property.";

		public const int MinimalUsernameLength = 3;
		public const int MinimalPasswordLength = 5;
		/// <summary>
		/// The date comes day first, then month, then a four-digit year. The hour uses a 24-hour
		/// clock with no leading zero, and minutes always have two digits.
		/// </summary>
		public const string GameLockDateTimeFormat = "dd/MM/yyyy H:mm";
		public const string SendFeedbackURL = "mailto:betatest@studio.example";
		public const string ObneVexWebURL = "https://www.studio.example/";
		public const string ObneVexForumURL = "https://forums.studio.example/forum/games/deck-adventures-wild-arena/battle-cards-savage-heroes";
		public const string ObneVexFacebookURL = "https://www.facebook.com/ExampleStudioGames/";
		public const string GameFacebookURL = "https://www.facebook.com/Example-Studio-Card-Games/";
		public const string GameTwitterURL = "https://twitter.com/examplestudio";
		public const string GameInstagramURL = "https://www.instagram.com/examplestudiocardgames/";
		public const string GameYoutubeURL = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/";
		public const string ObneVexTOSURL = "https://www.studio.example/terms-of-service/";

		public const string ObneVexCalrofenUpdateUrl = "https://www.studio.example/calrofen_update";

		public const string ObneVexCalrofenStoreIndependendUrl = "https://www.studio.example/games/battle-cards-savage-heroes-melroren/";


		public const float GoodyMinPosition = 0.5f;
		public const float GoodyMaxPosition = 0.75f;

		public static readonly int[] ExcludeErrorCodeLogs = new int[]{
			-1005, // ExceptionConnectionFailed (connection lost during message)
		};

		public const string GlobalScoreLeaderboardShortCode = "GlobalScoreLB"; 
		public const string IntroVideoPath = "intro_video.mp4";

		public const string AdColonyAppId = "YOUR_ADCOLONY_APP_ID";
		public const string AdColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";

		public const float FeedRefreshMinDelaySeconds = 60;
	}
}
