/*
 * Checks that player progress survives a save and restart, a cloud-save string loaded on a new
 * device, switching between named players, and moving storage to a new account. Each test changes
 * the player, then restarts or switches, and compares the restored values with the starting 250
 * coins and 50 diamonds.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Controller;
using MELROREN.Model;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one at a time, so the shared RootController singleton is
	/// never used by two tests at once.
	/// </summary>
	[Collection("Engine")]
	public class PlayerSaveTests
	{
		/// <summary>
		/// Runs before every test, so each test starts on an empty device with a newly started
		/// game.
		/// </summary>
		public PlayerSaveTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		private static Player Player
		{
			get { return RootController.Instance.Player; }
		}

		[Fact]
		public void SavedGameIsBackWhenTheGameStartsAgain()
		{
			Player.AddCoins(70);
			Player.AddCard("assassin", CardFoundSource.Campaign);
			RootController.Instance.CampaignController.GetCheckpoint(0, 0).BattleEnded(true);
			var deck = Player.ActiveBattleDeck.ToCardNames();
			RootController.Instance.SaveAll();

			TestGame.Restart();
			TestGame.Start();

			// The expected 320 is the starting 250 coins plus the 70 added.
			Assert.Equal(320, Player.Coins);
			Assert.True(Player.OwnsCard("assassin"));
			Assert.Equal(deck, Player.ActiveBattleDeck.ToCardNames());
			Assert.Equal(1, RootController.Instance.CampaignController.GetCheckpoint(0, 0).TimesWon);
		}

		[Fact]
		public void CloudSaveTextStartsTheSameGameOnAnotherDevice()
		{
			Player.AddDiamonds(25);
			string cloudSave = RootController.Instance.GetPlayerStorageString();

			TestGame.NewDevice();
			TestGame.Start(Storage.StringToDict(cloudSave));

			// This is the starting 50 diamonds plus the 25 added.
			Assert.Equal(75, Player.Diamonds);
		}

		[Fact]
		public void SavedCardNoLongerInTheCardListLeavesTheOtherOwnedCardsOutOfTheNotFoundCollection()
		{
			var save = Storage.StringToDict(RootController.Instance.GetPlayerStorageString());
			var found = (List<object>)((Dictionary<string, object>)save["PlayerData"])["FoundCollection"];
			// The added entry's name is not in the card list, so loading must cope with it and
			// still keep every owned card out of the not-found collection.
			found.Add(new Dictionary<string, object> { { "Name", "a" }, { "Level", 1 }, { "Progress", 1 } });

			TestGame.NewDevice();
			TestGame.Start(save);

			Assert.DoesNotContain(Player.NotFoundCardCollection, card => Player.OwnsCard(card.Name));
		}

		[Fact]
		public void SecondUsersGameIsKeptApartByChangePlayer()
		{
			Player.AddCoins(100);
			RootController.Instance.ChangePlayer("bob");
			// ChangePlayer alone does not create a save under the new name.
			Assert.False(RootController.Instance.HasSaveGameFor("bob"));
			TestGame.Start();
			Assert.Equal(250, Player.Coins);
			Player.AddDiamonds(5);

			RootController.Instance.ChangePlayer("");
			// Switching away stored the outgoing player's game, so the default player now has one.
			Assert.True(RootController.Instance.HasSaveGameFor(""));
			TestGame.Restart();
			TestGame.Start();
			Assert.Equal(350, Player.Coins);
			Assert.Equal(50, Player.Diamonds);

			RootController.Instance.ChangePlayer("bob");
			Assert.True(RootController.Instance.HasSaveGameFor("bob"));
			TestGame.Start();
			Assert.Equal(250, Player.Coins);
			Assert.Equal(55, Player.Diamonds);
		}

		[Fact]
		public void NewAccountTakesOverTheGamePlayedSoFar()
		{
			Player.AddCoins(100);
			RootController.Instance.ChangePlayer("carol");
			// Moving storage to carol leaves the default name without a save, so switching back to
			// it starts a new game with 250 coins.
			RootController.Instance.MigratePlayerStorageTo("carol");
			TestGame.Restart();
			TestGame.Start();
			Assert.Equal(350, Player.Coins);

			RootController.Instance.ChangePlayer("");
			Assert.False(RootController.Instance.HasSaveGameFor(""));
			TestGame.Start();
			Assert.Equal(250, Player.Coins);
		}
	}
}
