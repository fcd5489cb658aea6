using System;
using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Ads;
using MELROREN.CardPacks;
using MELROREN.IAP;
using MELROREN.Migration;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Tutorial;

namespace MELROREN.Controller
{
	/// <summary>
	/// The root of the game's model: made by <see cref="Create"/> at the start (and again on a restart), it holds the
	/// properties, the storage of each lifecycle and the controllers built from them.
	/// </summary>
	public class RootController
	{
		// Game lifecycle: the game of the current player.
		private const string PropertiesManagerKey = "PropertiesManager";
		private const string GamePreferencesKey = "GamePreferences";
		private const string PlayerDataKey = "PlayerData";
		private const string CampaignDataKey = "CampaignData";
		private const string GameStatsKey = "GameStats";
		private const string CardPackControllerKey = "CardPackController";
		private const string EnduranceControllerKey = "EnduranceController";
		private const string ShopControllerKey = "ShopController";
		private const string CardPackDiscountControllerKey = "CardPackDiscountController";
		private const string TutorialControllerKey = "TutorialController";
		private const string VideoAdControllerKey = "VideoAdController";
		private const string GameSparksControllerGameKey = "GameSparksControllerGame";

		// Forever lifecycle: its root holds the GameSparksControllerForever; the install's lock and rating sit beside it.
		private const string GameLockControllerKey = "GameLockController";
		private const string RateGameControllerKey = "RateGameController";

		// Player lifecycle: whose game the Game lifecycle holds, and the saved games of the other players (by user name).
		private const string CurrentPlayerKey = "CurrentPlayer";
		private const string SavesKey = "Saves";

		private readonly Dictionary<StorageLifecycle, Dictionary<string, object>> _storage = new Dictionary<StorageLifecycle, Dictionary<string, object>>();

		/// <summary>The player whose game the controllers hold.</summary>
		private string _playerName;

		public static RootController Instance { get; private set; }

		public CombinedPropertiesManager PropertiesManager { get; private set; }

		public MigrationController GameMigrationController { get; private set; }

		public GamePreferences GamePreferences { get; private set; }

		public GameSparksControllerForever GameSparksControllerForever { get; private set; }

		public GameSparksControllerGame GameSparksControllerGame { get; private set; }

		public Player Player { get; private set; }

		public CampaignController CampaignController { get; private set; }

		public GameStats GameStats { get; private set; }

		public CardPackRootController CardPackController { get; private set; }

		public EnduranceController EnduranceController { get; private set; }

		public ShopController ShopController { get; private set; }

		public CardPackDiscountController CardPackDiscountController { get; private set; }

		public CardSpriteLoadingController CardSpriteLoadingController { get; private set; }

		public GameLockController GameLockController { get; private set; }

		public RateGameController RateGameController { get; private set; }

		public TutorialController TutorialController { get; private set; }

		public VideoAdController VideoAdController { get; private set; }

		public WebController WebController { get; private set; }

		public MultiplayerOpponentsController MultiplayerOpponentsController { get; private set; }

		public VersionUpdateController VersionUpdateController { get; private set; }

		/// <param name="propertiesText">The balance file's text.</param>
		/// <param name="gameStorageOverride">A Game lifecycle save that replaces the local one (from the cloud), or null.</param>
		public static void Create(string propertiesText, Dictionary<string, object> gameStorageOverride)
		{
			if (Instance != null) {
				Instance.Delete();
			}
			Instance = new RootController();
			Instance.Initialize(propertiesText, gameStorageOverride);
		}

		private void Initialize(string propertiesText, Dictionary<string, object> gameStorageOverride)
		{
			var balance = new CachedPropertiesManager(propertiesText);
			balance.Load();
			PropertiesManager = new CombinedPropertiesManager(balance);

			if (gameStorageOverride != null) {
				Storage.Get(StorageLifecycle.Game).Root = gameStorageOverride;
			}
			foreach (StorageLifecycle lifecycle in Enum.GetValues(typeof(StorageLifecycle))) {
				_storage[lifecycle] = Storage.Get(lifecycle).Root;
			}

			GameMigrationController = new MigrationController(_storage);
			GameMigrationController.Migrate();

			var gameStorage = _storage[StorageLifecycle.Game];
			var foreverStorage = _storage[StorageLifecycle.Forever];
			_playerName = StorageHelpers.DictionaryField.Get(_storage[StorageLifecycle.Player], string.Empty, CurrentPlayerKey);

			// The controllers below read the properties and the controllers built before them through Instance.
			PropertiesManager.Deserialize(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, PropertiesManagerKey));
			GamePreferences = new GamePreferences(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, GamePreferencesKey));
			GameSparksControllerForever = new GameSparksControllerForever(foreverStorage);
			Player = new Player(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, PlayerDataKey));
			CampaignController = new CampaignController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, CampaignDataKey));
			GameStats = new GameStats(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, GameStatsKey));
			CardPackController = new CardPackRootController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, CardPackControllerKey));
			EnduranceController = new EnduranceController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, EnduranceControllerKey));
			ShopController = new ShopController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, ShopControllerKey));
			CardPackDiscountController = new CardPackDiscountController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, CardPackDiscountControllerKey));
			CardSpriteLoadingController = new CardSpriteLoadingController();
			GameLockController = new GameLockController(StorageHelpers.SubDictionary.GetOrCreate(foreverStorage, GameLockControllerKey));
			RateGameController = new RateGameController(StorageHelpers.SubDictionary.GetOrCreate(foreverStorage, RateGameControllerKey));
			TutorialController = new TutorialController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, TutorialControllerKey));
			VideoAdController = new VideoAdController(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, VideoAdControllerKey));
			WebController = new WebController();
			MultiplayerOpponentsController = new MultiplayerOpponentsController();
			VersionUpdateController = new VersionUpdateController(_storage, GameMigrationController);
			GameSparksControllerGame = new GameSparksControllerGame(GameSparksControllerForever.Authenticator,
				StorageHelpers.SubDictionary.GetOrCreate(gameStorage, GameSparksControllerGameKey));
			GameSparksControllerGame.Initialize();

			// A new player starts with full decks.
			Player.EnsureDeckSizes();
		}

		/// <summary>Deletes the controllers: they hold subscriptions to static events.</summary>
		private void Delete()
		{
			var controllers = new IController[] {
				GameSparksControllerGame, VersionUpdateController, MultiplayerOpponentsController, WebController, VideoAdController, TutorialController,
				RateGameController, GameLockController, CardSpriteLoadingController, CardPackDiscountController, ShopController,
				EnduranceController, CardPackController, GameStats, CampaignController, Player, GameSparksControllerForever
			};
			foreach (IController controller in controllers) {
				controller.Delete();
			}
			GamePreferences.Delete();
		}

		public Dictionary<string, object> GetSessionStorage()
		{
			return _storage[StorageLifecycle.Session];
		}

		/// <summary>Writes the state into the storage and saves it to disk.</summary>
		public void SaveAll()
		{
			SerializeAll();
			Storage.SaveAll();
		}

		/// <summary>The current player's game (the Game lifecycle) as text; <see cref="Storage.StringToDict"/> reads it back.</summary>
		public string GetPlayerStorageString()
		{
			SerializeAll();
			return Storage.DictToString(_storage[StorageLifecycle.Game]);
		}

		/// <summary>
		/// Makes the Game lifecycle hold the game of the given player ("" when logged out), keeping the game held so far as
		/// its player's save. The controllers hold the former game until the next <see cref="Create"/>.
		/// </summary>
		public void ChangePlayer(string userName)
		{
			var playerStorage = Storage.Get(StorageLifecycle.Player).Root;
			string currentPlayer = StorageHelpers.DictionaryField.Get(playerStorage, string.Empty, CurrentPlayerKey);
			if (userName == currentPlayer) {
				return;
			}

			SerializeAll();
			var saves = StorageHelpers.SubDictionary.GetOrCreate(playerStorage, SavesKey);
			var gameStorage = Storage.Get(StorageLifecycle.Game);
			saves[currentPlayer] = gameStorage.Root;

			object savedGame;
			gameStorage.Root = saves.TryGetValue(userName, out savedGame) ? (Dictionary<string, object>) savedGame : new Dictionary<string, object>();
			saves.Remove(userName);
			StorageHelpers.DictionaryField.Set(playerStorage, CurrentPlayerKey, userName);
			Storage.SaveAll();
		}

		public bool HasSaveGameFor(string userName)
		{
			var playerStorage = Storage.Get(StorageLifecycle.Player).Root;
			if (userName == StorageHelpers.DictionaryField.Get(playerStorage, string.Empty, CurrentPlayerKey)) {
				return Storage.Get(StorageLifecycle.Game).Root.ContainsKey(PlayerDataKey);
			}
			return StorageHelpers.SubDictionary.GetOrCreate(playerStorage, SavesKey).ContainsKey(userName);
		}

		/// <summary>Makes the game the controllers hold the given player's own: a new account takes over the game played so far.</summary>
		public void MigratePlayerStorageTo(string userName)
		{
			var playerStorage = Storage.Get(StorageLifecycle.Player).Root;
			StorageHelpers.SubDictionary.GetOrCreate(playerStorage, SavesKey).Remove(_playerName);
			Storage.Get(StorageLifecycle.Game).Root = _storage[StorageLifecycle.Game];
			StorageHelpers.DictionaryField.Set(playerStorage, CurrentPlayerKey, userName);
			_playerName = userName;
			SaveAll();
		}

		/// <summary>Writes each controller into its lifecycle's storage, with the migration version.</summary>
		private void SerializeAll()
		{
			var gameStorage = _storage[StorageLifecycle.Game];
			StorageHelpers.DictionaryField.Set(gameStorage, PropertiesManagerKey, PropertiesManager.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, GamePreferencesKey, GamePreferences.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, PlayerDataKey, Player.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, CampaignDataKey, CampaignController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, GameStatsKey, GameStats.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, CardPackControllerKey, CardPackController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, EnduranceControllerKey, EnduranceController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, ShopControllerKey, ShopController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, CardPackDiscountControllerKey, CardPackDiscountController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, TutorialControllerKey, TutorialController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, VideoAdControllerKey, VideoAdController.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, GameSparksControllerGameKey, GameSparksControllerGame.Serialize());

			var foreverStorage = _storage[StorageLifecycle.Forever];
			foreach (var pair in GameSparksControllerForever.Serialize()) {
				foreverStorage[pair.Key] = pair.Value;
			}
			StorageHelpers.DictionaryField.Set(foreverStorage, GameLockControllerKey, GameLockController.Serialize());
			StorageHelpers.DictionaryField.Set(foreverStorage, RateGameControllerKey, RateGameController.Serialize());

			GameMigrationController.Serialize();
		}
	}
}
