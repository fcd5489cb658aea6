/*
 * Checks the coins that card packs give, whether bought in the shop or won in the campaign. Also
 * checks that the store lists diamond products only when the store's test list supplies them.
 * xUnit makes a new instance for each test, so the constructor gives every test a new device and a
 * started game. The Engine collection keeps these tests from running in parallel with other tests
 * that share the engine.
 */
using System.Collections.Generic;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.UI.Shop;
using Prime31;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class CampaignAndShopTests
	{
		public CampaignAndShopTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		private static CampaignController Campaign
		{
			get { return RootController.Instance.CampaignController; }
		}

		[Fact]
		public void PacksOfTheLastBattlegroundAndShopPacksWithAnOffsetGiveThatBattlegroundsCoins()
		{
			// Bronze and titanium packs hold 20-39 coins at battleground 1 and 40-79 at battleground 2; titanium's shop
			// offset is one battleground.
			Player player = RootController.Instance.Player;
			RootController.Instance.ShopController.Init();
			var titanium = new List<CardPackShopItem>(RootController.Instance.ShopController.CardPackItems)
				.Find(item => item.CardPackType == CardPackType.Titanium);

			long coins = player.Coins;
			// At battleground 1, buying the titanium item pays like a battleground 2 pack, hence
			// the 40-79 range.
			RootController.Instance.ShopController.PostProcessPurchase(titanium);
			Assert.InRange(player.Coins - coins, 40, 79);

			TestGame.BeatFirstTerritory();
			coins = player.Coins;
			// Once the first territory is beaten, a bronze campaign pack built for battleground 2
			// pays within the same range.
			CardPackRootController.CreateCardPackFromAllBattlegroundsUpTill(CardPackType.Bronze, 2, 2, CardFoundSource.Campaign).Apply();
			Assert.InRange(player.Coins - coins, 40, 79);
		}

		[Fact]
		public void TheStoreOffersItsDiamondProductsOnlyWhenItCanBePaid()
		{
			RootController.Instance.ShopController.Init();
			// With no products in the test store, no diamond item is offered.
			Assert.Empty(RootController.Instance.ShopController.DiamondItems);

			TestGame.NewDevice();
			GoogleIAB.TestStore = new List<IAPProduct>
			{
				new IAPProduct { productId = "com.melroren.diamonds.550", title = "550 diamonds", price = "4.99", currencyCode = "EUR" },
				new IAPProduct { productId = "com.melroren.diamonds.100", title = "100 diamonds", price = "0.99", currencyCode = "EUR" }
			};
			// The finally clears the static test store even when start-up throws, so later tests
			// in the collection see no products.
			try
			{
				TestGame.Start();
				RootController.Instance.ShopController.Init();
			}
			finally
			{
				GoogleIAB.TestStore = null;
			}

			var diamonds = new List<IAPShopItem>(RootController.Instance.ShopController.DiamondItems)
				.ConvertAll(item => item.Product.DiamondsAmount + " for " + item.Product.StoreProduct.Price);
			// Items keep the test store's order, 550 before 100, each pairing its diamond amount
			// with the store price.
			Assert.Equal(new[] { "550 for 4.99", "100 for 0.99" }, diamonds);
		}
	}
}
