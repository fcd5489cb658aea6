/*
 * Checks which scene the game starts in from its saved state, using TestGame.StartFirstScene to
 * boot as a real launch does and TestGame.Restart to reload saves from disk. A new player goes to
 * the battle tutorial, then to Main after it ends; a save from a newer migrator version locks the
 * game.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using StorageHelpers;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// The tests change the active scene and the stored data, so they must not run alongside the
	/// other engine tests.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		public StartTests()
		{
			TestGame.NewDevice();
		}

		[Fact]
		public void NewPlayerStartsInTheBattleTutorialAndComesToMainWithTheDefaultDeckOnceItIsDone()
		{
			// An empty device has no progress, so the first scene is the battle view.
			Assert.Equal("BattleView", TestGame.StartFirstScene());

			// The battle tutorial reports its start and its end.
			var tutorials = RootController.Instance.TutorialController;
			tutorials.StartTutorial("BattleTutorial_03");
			tutorials.EndCurrentTutorial(true);
			// Saved before the restart so the finished tutorial is read back from disk.
			RootController.Instance.SaveAll();
			TestGame.Restart();

			Assert.Equal("Main", TestGame.StartFirstScene());
			var player = RootController.Instance.Player;
			var properties = new PlayerProperties();
			// Both lists are sorted, so only which cards are in the deck matters, not their order.
			var deck = player.ActiveBattleDeck.ToCardNames();
			deck.Sort();
			var defaultDeck = new List<string>(properties.DefaultDeckCardNames);
			defaultDeck.Sort();
			Assert.Equal(defaultDeck, deck);
			Assert.Equal(properties.StartCoins, player.Coins);
		}

		[Fact]
		public void GameAsksForAnUpdateWhenTheSaveComesFromANewerVersion()
		{
			TestGame.Start();
			RootController.Instance.SaveAll();
			var game = Storage.Get(StorageLifecycle.Game).Root;
			// Marks the save as written by a migrator one version newer than this build's.
			DictionaryField.Set(game, "StorageMigrationVersion", RootController.Instance.GameMigrationController.MigratorVersion + 1);
			Storage.SaveAll();
			TestGame.Restart();

			Assert.Equal("LockedGameView", TestGame.StartFirstScene());
			Assert.Equal(LockReason.NewVersionAvailable, ((LockedGameSceneData) Loader.CurrentSceneData).Reason);
		}
	}
}
