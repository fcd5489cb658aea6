using System;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class PropertiesTests
	{
		private readonly List<string> _changes = new List<string>();

		public PropertiesTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
			RootController.Instance.PropertiesManager.PropertyChangedEvent += (group, change) => _changes.Add(group + ":" + change);
		}

		private static CustomPropertiesManager Layer(string name)
		{
			return RootController.Instance.PropertiesManager.GetOverriddenProperties(name);
		}

		[Fact]
		public void BalanceValuesAreReadTypedFromTheShippedFile()
		{
			var player = new PlayerProperties();
			Assert.Equal(250L, player.StartCoins);
			Assert.Equal(8, player.DefaultDeckCardNames.Count);
			Assert.Equal(110f, player.GetPlayerHealthAtLevel(2));
			Assert.Equal(CardProperties.CardRarity.Legendary, new CardProperties("dragon").Rarity);
			Assert.Equal(new[] { CardProperties.Direction.Left, CardProperties.Direction.Right }, new CardProperties("healer").GetHealDirectionsAtLevel(1));
			Assert.Equal(2, new CampaignProperties().TerritoryCount);
		}

		[Fact]
		public void OverrideLayerChangesAValueAndFiresTheGroupChange()
		{
			int setEvents = 0;
			RootController.Instance.PropertiesManager.PropertiesSetEvent += () => setEvents++;

			Layer("gamesparks").SetProperties(new Dictionary<string, string> { { "player.startAmountCoins", "900" }, { "player.startAmountDiamonds", "5" } });

			Assert.Equal(900L, new PlayerProperties().StartCoins);
			Assert.Equal(new[] { "player:ValueChanged" }, _changes);
			Assert.Equal(1, setEvents);

			Layer("gamesparks").RemoveProperties(new[] { "player.startAmountCoins" });

			Assert.Equal(250L, new PlayerProperties().StartCoins);
			Assert.Equal(5L, new PlayerProperties().StartDiamonds);
			Assert.Equal(2, _changes.Count);
		}

		[Fact]
		public void FractionalFreePackHoursAreRead()
		{
			Layer("gamesparks").SetProperties(new Dictionary<string, string> { { "free.timedHours", "1.5" } });

			Assert.Equal(TimeSpan.FromMinutes(90), new FreeCardPackProperties().FreePackUnlockTime);
		}

		[Fact]
		public void KeyOnlyInALayerIsAddedThenRemovedAndTheLaterLayerWins()
		{
			Layer("sparksoc").SetProperties(new Dictionary<string, string> { { "campaign_1_1.firstVictoryRewardCard", "dragon" } });
			Layer("gamesparks").SetProperties(new Dictionary<string, string> { { "campaign_1_1.victoryPoints", "40" } });
			Layer("sparksoc").SetProperties(new Dictionary<string, string> { { "campaign_1_1.victoryPoints", "20" } });

			Assert.Equal(40, new CheckpointProperties(0, 0).VictoryPoints);
			Assert.Equal("dragon", new CheckpointProperties(0, 0).FirstVictoryRewardCard);

			Layer("sparksoc").RemoveProperties(new[] { "campaign_1_1.firstVictoryRewardCard", "campaign_1_1.victoryPoints" });

			Assert.Equal(new[] { "campaign_1_1:Added", "campaign_1_1:ValueChanged", "campaign_1_1:Removed" }, _changes);
			Assert.Equal(40, new CheckpointProperties(0, 0).VictoryPoints);
		}

		[Fact]
		public void OverridesAreKeptInTheSaveAcrossARestart()
		{
			Layer("gamesparks").SetProperties(new Dictionary<string, string> { { "battle.battleDurationSeconds", "90.5" } });
			RootController.Instance.SaveAll();
			IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Game).Load();

			TestGame.Start();

			Assert.Equal(90.5f, new BattleProperties().BattleDurationInSeconds);
		}

		[Fact]
		public void UnreadableValueGivesTheDefault()
		{
			Layer("gamesparks").SetProperties(new Dictionary<string, string> { { "player.xpNeeded", "20,lots" } });

			Assert.Empty(new PlayerProperties().PlayerXp);
			Assert.Equal(-1, new PlayerProperties().GetXPNeededForLevel(1));
		}
	}
}
