/*
 * Reads balance values through the property classes after a fresh start and checks that each comes
 * back with its type: coins as long, health as float, rarity as an enum, heal directions as an
 * array.
 */
using MELROREN.Properties;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class PropertiesTests
	{
		public PropertiesTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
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
	}
}
