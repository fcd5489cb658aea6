using System;
using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Migration;
using MELROREN.Properties;

namespace MELROREN.Controller
{
	/// <summary>
	/// The root of the game's model: made by <see cref="Create"/> at the start (and again on a restart), it holds the
	/// properties, the storage of each lifecycle and the controllers built from them.
	/// </summary>
	public class RootController
	{
		private const string PropertiesManagerKey = "PropertiesManager";
		private const string GamePreferencesKey = "GamePreferences";

		private readonly Dictionary<StorageLifecycle, Dictionary<string, object>> _storage = new Dictionary<StorageLifecycle, Dictionary<string, object>>();

		public static RootController Instance { get; private set; }

		public CombinedPropertiesManager PropertiesManager { get; private set; }

		public MigrationController GameMigrationController { get; private set; }

		public GamePreferences GamePreferences { get; private set; }

		/// <param name="propertiesText">The balance file's text.</param>
		/// <param name="gameStorageOverride">A Game lifecycle save that replaces the local one (from the cloud), or null.</param>
		public static void Create(string propertiesText, Dictionary<string, object> gameStorageOverride)
		{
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
			PropertiesManager.Deserialize(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, PropertiesManagerKey));
			GamePreferences = new GamePreferences(StorageHelpers.SubDictionary.GetOrCreate(gameStorage, GamePreferencesKey));
		}

		public Dictionary<string, object> GetSessionStorage()
		{
			return _storage[StorageLifecycle.Session];
		}

		/// <summary>Writes the state into the storage and saves it to disk.</summary>
		public void SaveAll()
		{
			var gameStorage = _storage[StorageLifecycle.Game];
			StorageHelpers.DictionaryField.Set(gameStorage, PropertiesManagerKey, PropertiesManager.Serialize());
			StorageHelpers.DictionaryField.Set(gameStorage, GamePreferencesKey, GamePreferences.Serialize());

			GameMigrationController.Serialize();
			Storage.SaveAll();
		}
	}
}
