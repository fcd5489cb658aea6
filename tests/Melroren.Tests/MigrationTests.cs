/*
 * Checks storage migration at game start: a save in an older Game layout, with Forever storage
 * beside it, is upgraded, and the stores end at version 12. Each test starts from a new TestGame
 * device, and the second test checks that a save at version 9 gets only the later steps.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Controller;
using MELROREN.Properties;
using StorageHelpers;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class MigrationTests
	{
		public MigrationTests()
		{
			TestGame.NewDevice();
		}

		/// <summary>
		/// A card record in the old layout: name, level 1 and progress 0, with the numbers stored
		/// as long.
		/// </summary>
		private static Dictionary<string, object> Card(string name)
		{
			return new Dictionary<string, object> { { "Name", name }, { "Level", 1L }, { "Progress", 0L } };
		}

		/// <summary>
		/// Checkpoints are numbered from 0 and each one is beaten once, so Territory(2) gives
		/// indices 0 and 1.
		/// </summary>
		private static Dictionary<string, object> Territory(int checkpoints)
		{
			var list = new List<object>();
			for (int i = 0; i < checkpoints; i++) {
				list.Add(new Dictionary<string, object> { { "CheckpointIndex", (long) i }, { "TimesBeaten", 1L } });
			}
			return new Dictionary<string, object> { { "Checkpoints", list } };
		}

		[Fact]
		public void VersionOneSaveIsMigratedToTheCurrentVersion()
		{
			var forever = Storage.Get(StorageLifecycle.Forever).Root;
			forever["StorageMigrationVersion"] = 1L;
			forever["Authenticator"] = new Dictionary<string, object>();
			forever["TournamentController"] = new Dictionary<string, object>();
			var oldGame = new Dictionary<string, object> {
				{ "StorageMigrationVersion", 1L },
				{ "PlayerData", new Dictionary<string, object> {
					{ "FoundUnchosenCollection", new List<object> { Card("guard") } },
					{ "BattleDeck", new List<object> { Card("warrior"), Card("archer") } } } },
				{ "CampaignData", new Dictionary<string, object> { { "Territories", new List<object> { Territory(2), Territory(1) } } } },
				{ "CustomProperties", new Dictionary<string, object> { { "player.startAmountCoins", "300" } } }
			};

			TestGame.Start(oldGame);

			var game = Storage.Get(StorageLifecycle.Game).Root;
			var player = SubDictionary.GetOrCreate(game, "PlayerData");
			// The battle deck moves to BattleDeckC as names in their order, and the old key goes.
			// FoundCollection holds 3 entries, the one unchosen guard plus the two deck cards.
			Assert.Equal(new[] { "warrior", "archer" }, SubList<string>.DeserializeOrCreateList(player, "BattleDeckC"));
			Assert.Equal(3, DictionaryField.Get(player, new List<object>(), "FoundCollection").Count);
			Assert.False(player.ContainsKey("BattleDeck"));
			var territories = DictionaryField.Get(SubDictionary.GetOrCreate(game, "CampaignData"), new List<object>(), "Territories");
			var secondTerritory = DictionaryField.Get((Dictionary<string, object>) territories[1], new List<object>(), "Checkpoints");
			// The second territory started with one checkpoint and ends with 4; its last
			// checkpoint has GlobalCheckpointIndex 5.
			Assert.Equal(4, secondTerritory.Count);
			Assert.Equal(5, DictionaryField.Get((Dictionary<string, object>) secondTerritory[3], -1, "GlobalCheckpointIndex"));
			Assert.True(DictionaryField.Get(SubDictionary.GetOrCreate(game, "GamePreferences"), false, "MusicOn"));
			// The custom property string "300" becomes the player's start coins, and
			// CustomProperties is removed from game storage.
			Assert.Equal(300L, new PlayerProperties().StartCoins);
			Assert.False(game.ContainsKey("CustomProperties"));
			// TournamentController is dropped from Forever storage, while Authenticator is kept.
			Assert.False(forever.ContainsKey("TournamentController"));
			Assert.True(forever.ContainsKey("Authenticator"));
			Assert.Equal(12, DictionaryField.Get(game, -1, "StorageMigrationVersion"));
			Assert.Equal(12, DictionaryField.Get(forever, -1, "StorageMigrationVersion"));
		}

		[Fact]
		public void SaveFromALaterVersionRunsOnlyTheStepsAfterIt()
		{
			// Starting at version 9, MusicOn stays false instead of being set true as in the
			// version 1 save, while the later steps still apply the custom energy value and remove
			// CloudSaveController.
			var oldGame = new Dictionary<string, object> {
				{ "StorageMigrationVersion", 9L },
				{ "CustomProperties", new Dictionary<string, object> { { "battle.energyStartingValue", "7" } } },
				{ "GamePreferences", new Dictionary<string, object> { { "MusicOn", false } } }
			};
			var forever = Storage.Get(StorageLifecycle.Forever).Root;
			forever["CloudSaveController"] = new Dictionary<string, object>();

			TestGame.Start(oldGame);

			Assert.Equal(7f, new BattleProperties().EnergyStartingValue);
			Assert.False(DictionaryField.Get(SubDictionary.GetOrCreate(oldGame, "GamePreferences"), true, "MusicOn"));
			Assert.False(forever.ContainsKey("CloudSaveController"));
			Assert.Equal(12, DictionaryField.Get(forever, -1, "StorageMigrationVersion"));
			// Session storage ends at version 12 as well.
			Assert.Equal(12, DictionaryField.Get(Storage.Get(StorageLifecycle.Session).Root, -1, "StorageMigrationVersion"));
		}
	}
}
