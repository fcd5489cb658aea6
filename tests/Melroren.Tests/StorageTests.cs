/*
 * Checks that the game storage is written to disk by the StorageController: after ten seconds of
 * frames, and when the app is paused. The tests read the file back to confirm that ints, floats,
 * enums, lists and nested dictionaries survive, and that session data does not.
 */
using System.Collections.Generic;
using System.IO;
using IXBERO.Storage;
using MELROREN;
using MELROREN.Controller;
using MELROREN.Properties;
using StorageHelpers;
using UnityEngine;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class StorageTests
	{
		public StorageTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		private static bool HasSavedGame
		{
			// Only the file's existence is checked, so a save counts once Game.json is on disk.
			get { return File.Exists(Path.Combine(Application.persistentDataPath, "Storage", "Game.json")); }
		}

		private static Dictionary<string, object> SavedGame()
		{
			// Reloads from disk before returning, so asserts see what was written rather than
			// memory.
			Storage.Get(StorageLifecycle.Game).Load();
			return Storage.Get(StorageLifecycle.Game).Root;
		}

		[Fact]
		public void GameSaveIsWrittenEveryTenSecondsAndReadBackAfterTheStorageIsLoadedAgain()
		{
			var player = SubDictionary.GetOrCreate(Storage.Get(StorageLifecycle.Game).Root, "Stored");
			DictionaryField.Set(player, "Level", 3);
			DictionaryField.Set(player, "Health", 12.5f);
			DictionaryField.Set(player, "Rarity", CardProperties.CardRarity.Epic);
			DictionaryField.Set(player, "BattleDeckA", SubList<string>.ToStorage(new List<string> { "warrior", "archer" }));
			SubDictionary.Set(player, "CardsTimesBought", new Dictionary<string, int> { { "dragon", 2 } });
			Storage.Get(StorageLifecycle.Session).Root["Seen"] = true;
			new GameObject("initializers").AddComponent<StorageController>();
			// Starts the controller's clock at 0.1 s, so nine one-second frames reach 9.1 s and no
			// save is written yet.
			EngineHost.Frame(0.1f);

			for (int i = 0; i < 9; i++) {
				EngineHost.Frame(1f);
			}
			Assert.False(HasSavedGame);
			// The tenth second, 10.1 s in all, triggers the save.
			EngineHost.Frame(1f);
			Storage.Get(StorageLifecycle.Session).Load();

			player = SubDictionary.GetOrCreate(SavedGame(), "Stored");
			Assert.Equal(3, DictionaryField.Get(player, 0, "Level"));
			Assert.Equal(12.5f, DictionaryField.Get(player, 0f, "Health"));
			Assert.Equal(CardProperties.CardRarity.Epic, DictionaryField.Get(player, CardProperties.CardRarity.Common, "Rarity"));
			Assert.Equal(new[] { "warrior", "archer" }, SubList<string>.DeserializeOrCreateList(player, "BattleDeckA"));
			Assert.Equal(2, SubDictionary.Get(player, new Dictionary<string, int>(), "CardsTimesBought")["dragon"]);
			Assert.Equal(12, DictionaryField.Get(SavedGame(), -1, "StorageMigrationVersion"));
			// Session data reloaded from disk is empty, so the entry set above was not kept.
			Assert.Empty(Storage.Get(StorageLifecycle.Session).Root);
		}

		[Fact]
		public void GameIsSavedWhenTheAppIsPaused()
		{
			new GameObject("initializers").AddComponent<StorageController>();
			EngineHost.Frame(0.1f);
			RootController.Instance.GamePreferences.SoundOn = false;

			// Resuming does not save; only pausing does.
			EngineHost.ApplicationPause(false);
			Assert.False(HasSavedGame);
			EngineHost.ApplicationPause(true);

			// The sound preference changed in memory is found in the saved file, read with true as
			// the default.
			Assert.False(DictionaryField.Get(SubDictionary.GetOrCreate(SavedGame(), "GamePreferences"), true, "SoundOn"));
		}
	}
}
