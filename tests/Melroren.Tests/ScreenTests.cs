/*
 * Drives the main screen end to end on a fresh game. The constructor gives every test a new empty
 * device and a new RootController. Most tests then open the Main scene into _view, click buttons
 * or call presenter handlers, and advance frames with OnlineGame.Frames so views and alerts can
 * settle. They check both the Player model and the visible UI objects. The helpers find shop tiles
 * and collection cards by their item or card. Controller events are subscribed before an action so
 * the pack it produced can be inspected afterwards.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.UI;
using MELROREN.UI.Shop;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// xUnit does not run tests of one collection in parallel, which these need because each one
	/// resets the static engine and replaces RootController.Instance.
	/// </summary>
	[Collection("Engine")]
	public class ScreenTests
	{
		/// <summary>
		/// Set only by OpenMain, so every helper and test that reads it must open the Main scene
		/// first.
		/// </summary>
		private MainView _view;

		/// <summary>
		/// xUnit builds a new instance per test, so each test starts from an empty data folder and
		/// a freshly created game model.
		/// </summary>
		public ScreenTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		/// <summary>
		/// Read through RootController.Instance on every access, so it follows the controller
		/// created for the current test.
		/// </summary>
		private static Player Player
		{
			get { return RootController.Instance.Player; }
		}

		private static CardPackRootController CardPacks
		{
			get { return RootController.Instance.CardPackController; }
		}

		/// <summary>Opens the Main scene and lets the shop show.</summary>
		private void OpenMain()
		{
			_view = MainView.Open();
			// Gives the scene and its shop time to build, since the tiles are looked up right
			// after.
			OnlineGame.Frames(5);
		}

		private void OpenCollection()
		{
			OpenMain();
			// Switches tabs through the tab bar, then waits for the collection view to finish
			// showing.
			_view.TabBar.ShowView(ViewController.ViewType.CardCollection);
			OnlineGame.Frames(5);
		}

		private static void Click(Component component, string child)
		{
			// Invoking onClick calls the listeners directly, without a pointer event; a missing
			// child makes Find return null and the test fails with an exception.
			component.transform.Find(child).GetComponent<Button>().onClick.Invoke();
		}

		private ShopItemPresenter Tile<T>(System.Predicate<T> match) where T : ShopItem
		{
			// Returns the first tile whose item is a T and satisfies match, or null when none
			// does, because List.Find yields the default on no match.
			return new List<ShopItemPresenter>(_view.Shop.GetComponentsInChildren<ShopItemPresenter>())
				.Find(tile => tile.Item is T && match((T)tile.Item));
		}

		private BaseCollectionCardPresenter CollectionCard(string cardName)
		{
			return new List<BaseCollectionCardPresenter>(_view.Collection.GetComponentsInChildren<BaseCollectionCardPresenter>())
				.Find(presenter => presenter.Card != null && presenter.Card.Name == cardName && presenter.name != "previewCardPresenter");
		}

		/// <summary>Clicks through the pack the pack view shows: each card, then continue on the summary.</summary>
		private int ShowPackToTheEnd(CardPack pack)
		{
			OnlineGame.Frames(15);
			Assert.Same(_view.CardPack, _view.Navigation.TargetView);
			// Runs Effects.Length + 1 clicks, one per card and one more; a pack of 5 effects gets
			// 6 clicks.
			for (int i = 0; i <= pack.Effects.Length; i++)
			{
				_view.CardPack.OnScreenClicked();
				OnlineGame.Frames(2);
			}
			OnlineGame.Frames(15);

			// The summary entries are counted before continuing because the summary is hidden
			// afterwards; callers expect one entry per effect.
			var summary = _view.CardPack.GetComponentInChildren<PackSummaryPresenter>();
			int summaryCards = summary.GetComponentsInChildren<PackCardSummaryPresenter>().Length;
			_view.CardPack.OnContinueClicked();
			OnlineGame.Frames(5);
			Assert.False(summary.gameObject.activeSelf);
			return summaryCards;
		}

		private static Dictionary<string, long> CardCounts()
		{
			var counts = new Dictionary<string, long>();
			foreach (var card in Player.FoundCardCollection)
			{
				// Stores Progress + 1 per card. The test compares that against before + Amount, so
				// a card missing here counts as 0: a new card given 3 copies must end at Progress
				// 2.
				counts[card.Name] = card.Progress + 1;
			}
			return counts;
		}

		[Fact]
		public void ACardPackBoughtInTheShopForDiamondsIsShownAndItsCardsJoinTheCollection()
		{
			// the gold pack of the second battleground, whose cards the player has
			RootController.Instance.PropertiesManager.GetOverriddenProperties("gamesparks")
				.SetProperties(new Dictionary<string, string> { { "gold.shopBattlegroundOffset", "1" } });
			// The player starts with 50 diamonds and 250 coins, as the totals asserted in these
			// tests imply.
			foreach (var name in new[] { "assassin", "berserker", "alchemist", "phoenix" })
			{
				Player.AddCard(name, CardFoundSource.Campaign);
			}
			Player.AddDiamonds(100);
			OpenMain();
			CardPack bought = null;
			// Subscribed before buying; the handler captures the pack the controller creates.
			CardPacks.CardPackBoughtEvent += pack => bought = pack;
			// Snapshot taken before the purchase so each card's gain can be measured.
			var counts = CardCounts();
			var gold = Tile<CardPackShopItem>(item => item.CardPackType == CardPackType.Gold);
			long cost = ((CardPackShopItem)gold.Item).DiamondsCost;

			gold.GetComponentInChildren<Button>().onClick.Invoke();
			OnlineGame.Frames(3);
			var preview = _view.ShownAlert<BuyCardPackAlert>();
			Assert.Equal(4, preview.transform.Find("cardRoot").GetComponentsInChildren<CardAtLevelPresenter>().Length);
			Assert.Contains("Rare: 8 (20%)", preview.transform.Find("raritiesText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(cost.ToString(), preview.transform.Find("priceText").GetComponent<TextMeshProUGUI>().text);
			// bought is read right after this call with no frames in between, so the purchase and
			// its event must complete inside it.
			preview.OnBuyClicked();

			int diamondsInPack = 0;
			foreach (CardPackEffect effect in bought.Effects)
			{
				// Diamonds inside the pack are credited as well, so they are added to the expected
				// balance: 50 start + 100 added − cost + diamonds found.
				diamondsInPack += effect.Type == EffectTypes.Diamonds ? effect.Amount : 0;
			}
			Assert.Equal(150 - cost + diamondsInPack, Player.Diamonds);
			Assert.Equal(bought.Effects.Length, ShowPackToTheEnd(bought));
			Assert.Same(_view.Shop, _view.Navigation.TargetView);
			foreach (CardPackEffect effect in bought.Effects)
			{
				var card = effect as CardEffect;
				if (card != null)
				{
					long before;
					// TryGetValue leaves before at 0 for a card the player did not own before the
					// pack.
					counts.TryGetValue(card.Name, out before);
					Assert.Equal(before + card.Amount, Player.GetCardByName(card.Name).Progress + 1);
				}
			}

			_view.CollectionButton.GetComponentInChildren<Button>().onClick.Invoke();
			OnlineGame.Frames(5);
			foreach (CardPackEffect effect in bought.Effects)
			{
				if (effect is CardEffect)
				{
					Assert.NotNull(CollectionCard(((CardEffect)effect).Name));
				}
			}
		}

		[Fact]
		public void ASlotPackIsUnlockedSpedUpWithDiamondsAndOpenedWithThePackShown()
		{
			OpenMain();
			CardPack opened = null;
			CardPacks.CardPackOpenedEvent += (slot, pack) => opened = pack;
			// The new promise lands in slot 0; a bronze pack shows a one hour timer before it is
			// unlocked.
			CardPacks.AddCardPackPromise(CardPackType.Bronze);
			OnlineGame.Frames(1);
			var slot = _view.Slots.GetSlotPresenter(0);
			Assert.True(slot.transform.Find("packRoot").gameObject.activeSelf);
			Assert.Equal("01:00:00", slot.transform.Find("timerText").GetComponent<TextMeshProUGUI>().text);

			Click(slot, "button");
			OnlineGame.Frames(3);
			// The first action on a locked slot starts unlocking it rather than opening it.
			_view.ShownAlert<OpenPackAlert>().OnActionButtonClicked();
			OnlineGame.Frames(3);
			Assert.True(CardPacks.GetPromise(0).IsUnlocking);
			// The speed-up price is read once unlocking has begun, so it is the price the second
			// action charges.
			int cost = CardPacks.GetPromise(0).UpSpeedCostDiamonds;

			Click(slot, "button");
			OnlineGame.Frames(3);
			// Paying the speed-up opens the pack at once; the slot's promise is cleared and the
			// opened event fires.
			_view.ShownAlert<OpenPackAlert>().OnActionButtonClicked();

			Assert.Equal(50 - cost, Player.Diamonds);
			Assert.Null(CardPacks.GetPromise(0));
			Assert.Equal(opened.Effects.Length, ShowPackToTheEnd(opened));
			Assert.True(slot.transform.Find("emptyRoot").gameObject.activeSelf);
		}

		[Fact]
		public void ACardOfTheDayIsBoughtForCoins()
		{
			OpenMain();
			var tile = Tile<CardShopItem>(item => true);
			var item = (CardShopItem)tile.Item;
			// Price of a single copy, matching the buyOneButton clicked below.
			long cost = item.CoinCost(1);
			long progress = Player.GetCardByName(item.CardName).Progress;

			tile.GetComponentInChildren<Button>().onClick.Invoke();
			OnlineGame.Frames(3);
			Click(_view.ShownAlert<PurchaseCardAlert>(), "buyOneButton");
			OnlineGame.Frames(3);
			// Dismisses the confirmation alert that follows the purchase.
			_view.ClickGenericAlertButton(0);
			OnlineGame.Frames(5);

			Assert.Equal(250 - cost, Player.Coins);
			Assert.Equal(progress + 1, Player.GetCardByName(item.CardName).Progress);
			Assert.False(_view.Alerts.IsAlertShowing<PurchaseCardAlert>());
		}

		[Fact]
		public void ADiamondTileIsRefusedByTheUnpaidStoreAndGrantedOnceWhenPaid()
		{
			var store = new List<IAPProduct> { new IAPProduct { productId = "com.melroren.diamonds.100", title = "100 diamonds", price = "0.99" } };
			// The store has to answer while the shop is built, or no IAP tile would exist to find.
			GoogleIAB.TestStore = store;
			try
			{
				OpenMain();
				var tile = Tile<IAPShopItem>(item => true);
				// Removing the store makes the next purchase fail.
				GoogleIAB.TestStore = null;

				tile.GetComponentInChildren<Button>().onClick.Invoke();
				OnlineGame.Frames(5);

				// A failed purchase grants nothing, closes the busy alert and reports the failure.
				Assert.Equal(50, Player.Diamonds);
				Assert.False(_view.Alerts.IsAlertShowing<BusyWaitingAlert>());
				Assert.Equal("The purchase failed.", _view.ShownAlert<GenericAlert>().transform.Find("message").GetComponent<TextMeshProUGUI>().text);

				_view.ClickGenericAlertButton(0);
				GoogleIAB.TestStore = store;
				tile.GetComponentInChildren<Button>().onClick.Invoke();
				OnlineGame.Frames(5);

				// The paid purchase adds 100 to the 50 held, and no order is left unconsumed, so
				// it cannot be granted a second time.
				Assert.Equal(150, Player.Diamonds);
				Assert.Empty((Dictionary<string, object>)IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Purchases).Root["UnconsumedOrders"]);
			}
			finally
			{
				// TestStore is static, so it is cleared even if an assert fails.
				GoogleIAB.TestStore = null;
			}
		}

		[Fact]
		public void ACardIsUpgradedFromItsCollectionMenuAndTheLevelUpAnnounced()
		{
			// Four copies and 45 XP ready the card for an upgrade whose XP takes the player to
			// level 2.
			Player.AddCard("warrior", CardFoundSource.Shop, 4);
			Player.AddXP(45);
			OpenCollection();
			var warrior = (CollectionCardPresenter)CollectionCard("warrior");

			warrior.OnCardClicked();
			Assert.True(warrior.transform.Find("upgradeButton").gameObject.activeSelf);
			warrior.OnUpgradeClicked();
			OnlineGame.Frames(5);
			Assert.Same(_view.CardInfo, _view.Navigation.TargetView);
			_view.CardInfo.OnUpgradeClicked();
			OnlineGame.Frames(3);

			// The upgrade costs 80 of the 250 starting coins and raises both the card and the
			// player one level.
			Assert.Equal(2, Player.GetCardByName("warrior").Level);
			Assert.Equal(250 - 80, Player.Coins);
			Assert.Equal(2, Player.Level);
			Assert.NotNull(_view.ShownAlert<LevelupAlert>());
			Assert.Equal("Level 2", warrior.transform.Find("levelLabel").GetComponent<TextMeshProUGUI>().text);
		}

		[Fact]
		public void ADeckIsSelectedAndTheCollectionShowsIt()
		{
			Player.AddCard("assassin", CardFoundSource.Shop);
			// Deck B differs from deck A only in its first card.
			Player.BattleDeckB[0] = Player.GetCardByName("assassin");
			string replaced = Player.BattleDeckA[0].Name;
			OpenCollection();
			var topRow = _view.Collection.transform.Find("topBattleDeckRow");

			// Selecting deck B must make it the active deck and redraw the top row from it.
			_view.Decks.OnButtonBClicked();

			Assert.Equal(1, Player.ActiveDeckIndex);
			Assert.Same(Player.BattleDeckB, Player.ActiveBattleDeck);
			Assert.Equal("assassin", topRow.GetChild(0).GetComponent<BaseCollectionCardPresenter>().Card.Name);
			// The card deck B replaced is shown outside the top row.
			Assert.NotSame(topRow, CollectionCard(replaced).transform.parent);
		}

		[Fact]
		public void TheTabBarSwitchesViews()
		{
			OpenMain();
			Assert.Equal(ViewStatus.Shown, _view.Shop.ViewStatus);
			Assert.True(_view.ShopButton.transform.Find("activeHighlight").gameObject.activeSelf);

			_view.CollectionButton.GetComponentInChildren<Button>().onClick.Invoke();
			// Right after the click the views are mid-transition, and only settle after the frames
			// below.
			Assert.Equal(ViewStatus.Showing, _view.Collection.ViewStatus);
			Assert.Equal(ViewStatus.Hiding, _view.Shop.ViewStatus);
			OnlineGame.Frames(5);

			Assert.Same(_view.Collection, _view.Navigation.MostVisibleView);
			Assert.Equal(ViewStatus.Shown, _view.Collection.ViewStatus);
			Assert.Equal(ViewStatus.Hidden, _view.Shop.ViewStatus);
			Assert.True(_view.CollectionButton.transform.Find("activeHighlight").gameObject.activeSelf);
			Assert.False(_view.ShopButton.transform.Find("activeHighlight").gameObject.activeSelf);

			_view.ShopButton.GetComponentInChildren<Button>().onClick.Invoke();
			OnlineGame.Frames(5);
			Assert.Equal(ViewStatus.Shown, _view.Shop.ViewStatus);

			// a horizontal drag over the pages moves the pager (the tab bar follows), its end shows the page nearest
			var swipe = _view.Navigation.GetComponent<MELROREN.Swiping.ViewSwipeHandler>();
			// A mostly horizontal leftward drag from the origin moves toward the collection page.
			var drag = new UnityEngine.EventSystems.PointerEventData(null) { pressPosition = Vector2.zero, position = new Vector2(-20, 0) };
			swipe.OnDrag(drag);
			drag.position = new Vector2(-60, 5);
			swipe.OnDrag(drag);
			// The tab highlight follows the drag before it ends.
			Assert.True(_view.CollectionButton.transform.Find("activeHighlight").gameObject.activeSelf);
			// Ending the drag settles on the nearest page, here the collection.
			swipe.OnEndDrag(drag);
			OnlineGame.Frames(5);
			Assert.Equal(ViewStatus.Shown, _view.Collection.ViewStatus);
			Assert.Equal(ViewStatus.Hidden, _view.Shop.ViewStatus);
		}

		// The rules the screens rest on.

		[Fact]
		public void UsingACollectionCardSwapsItWithTheDeckCardClickedAndCancellingKeepsTheDeck()
		{
			Player.AddCard("assassin", CardFoundSource.Shop);
			OpenCollection();
			var preview = _view.Collection.GetComponentInChildren<PreviewCard>(true);
			var topRow = _view.Collection.transform.Find("topBattleDeckRow");
			string replaced = Player.ActiveBattleDeck[0].Name;
			int deckChanges = 0;
			// Counts deck changes, so the cancelled attempt below must add none.
			Player.DeckChangedEvent += () => deckChanges++;

			CollectionCard("assassin").OnUseClicked();
			Assert.True(preview.gameObject.activeSelf);
			// Clicking the collection card itself during the preview does not place it.
			CollectionCard("assassin").OnCardClicked();
			preview.OnCancelClicked();
			Assert.False(preview.gameObject.activeSelf);
			// With the preview cancelled, clicking a deck slot leaves the deck as it was.
			topRow.GetChild(0).GetComponent<BaseCollectionCardPresenter>().OnCardClicked();
			Assert.Equal(replaced, Player.ActiveBattleDeck[0].Name);

			CollectionCard("assassin").OnUseClicked();
			topRow.GetChild(0).GetComponent<BaseCollectionCardPresenter>().OnCardClicked();
			// The swap is only completed when the use animation reports that it has finished.
			preview.OnUseAnimationFinish();

			Assert.Equal("assassin", Player.ActiveBattleDeck[0].Name);
			Assert.Equal(1, deckChanges);
			Assert.False(preview.gameObject.activeSelf);
			Assert.Equal("assassin", topRow.GetChild(0).GetComponent<BaseCollectionCardPresenter>().Card.Name);
			// The replaced card goes back to the collection section, and exactly one deck change
			// was raised.
			Assert.Same(_view.Collection.transform.Find("collectionSection"), CollectionCard(replaced).transform.parent);
		}

		[Fact]
		public void TheCardPopupRefusesAnUpgradeWithoutCoinsAndItsUseButtonPreviewsTheCardInTheCollection()
		{
			Player.AddCard("warrior", CardFoundSource.Shop, 4);
			// Leaves 50 of the 250 coins, less than the 80 an upgrade costs in the test above.
			Player.SpendCoins(200);
			OpenCollection();
			CollectionCard("warrior").OnInfoClicked();
			OnlineGame.Frames(5);

			// A refused upgrade changes neither the level nor the coins and shows an alert
			// instead.
			_view.CardInfo.OnUpgradeClicked();
			OnlineGame.Frames(3);
			Assert.Equal(1, Player.GetCardByName("warrior").Level);
			Assert.Equal(50, Player.Coins);
			Assert.NotNull(_view.ShownAlert<GenericAlert>());

			// Use from the popup returns to the collection with the card in the preview presenter.
			_view.CardInfo.OnUseClicked();
			OnlineGame.Frames(5);
			Assert.Same(_view.Collection, _view.Navigation.TargetView);
			Assert.Equal("warrior", _view.Collection.transform.Find("previewCardPresenter").GetComponent<BaseCollectionCardPresenter>().Card.Name);
			Assert.True(_view.Collection.GetComponentInChildren<PreviewCard>(true).gameObject.activeSelf);
		}

		[Fact]
		public void PacksOpenedTogetherAreShownInTurnBeforeTheViewReturns()
		{
			OpenMain();
			var opened = new List<CardPack>();
			CardPacks.CardPackOpenedEvent += (slot, pack) => opened.Add(pack);

			// Both packs are opened before any frame runs, so the pack view has to queue them.
			CardPacks.OpenPackImmediately(CardPackType.Bronze, CardFoundSource.Campaign);
			CardPacks.OpenPackImmediately(CardPackType.Silver, CardFoundSource.Campaign);

			Assert.Equal(opened[0].Effects.Length, ShowPackToTheEnd(opened[0]));
			Assert.Equal(opened[1].Effects.Length, ShowPackToTheEnd(opened[1]));
			// The view returns to the shop only after the second pack has been shown.
			Assert.Same(_view.Shop, _view.Navigation.TargetView);
		}

		[Fact]
		public void TheShopsFreePacksOpenOnlyOnceAvailable()
		{
			OpenMain();
			var opened = new List<CardPack>();
			CardPacks.CardPackOpenedEvent += (slot, pack) => opened.Add(pack);
			var packs = _view.Shop.GetComponentInChildren<CardPackShopItemPresenterList>();

			// Neither free pack is available yet, so nothing opens and an alert explains why.
			packs.OnFreePackClicked();
			packs.OnVictoryPackClicked();
			OnlineGame.Frames(3);
			Assert.Empty(opened);
			Assert.NotNull(_view.ShownAlert<GenericAlert>());

			for (int i = 0; i < 3; i++)
			{
				CardPacks.AddFreeVictoryPackProgress();
			}
			// The counter is redrawn here explicitly, so the "3/3" text reflects the three
			// progress steps.
			packs.TryShowFreePacks();
			Assert.Equal("3/3", packs.transform.Find("victoryPackText").GetComponent<TextMeshProUGUI>().text);
			packs.OnVictoryPackClicked();

			// Only one pack opens, of the victories type, and the counter starts again at zero.
			Assert.Single(opened);
			Assert.Equal(CardPackType.Victories, opened[0].Properties.PackType);
			Assert.Equal("0/3", packs.transform.Find("victoryPackText").GetComponent<TextMeshProUGUI>().text);
		}

		[Fact]
		public void ATimedDiscountHalvesThePackPricesUntilTheTimedHandlerSeesItEnd()
		{
			OpenMain();
			var tile = Tile<CardPackShopItem>(item => item.CardPackType == CardPackType.Gold);
			var gold = (CardPackShopItem)tile.Item;
			var price = tile.transform.Find("priceText").GetComponent<TextMeshProUGUI>();
			// The handler that watches the timed discount runs on its own object; without it the
			// discount would not be seen to end.
			new GameObject("Initializers").AddComponent<CardPackTimedHandler>();

			RootController.Instance.CardPackDiscountController.EnableTimedDiscounts(1f);
			OnlineGame.Frames(2);
			// With the discount on, the gold pack costs half its normal 60 diamonds, on the model
			// and on the tile.
			Assert.Equal(30, gold.DiamondsCost);
			Assert.Equal("30", price.text);

			RootController.Instance.CardPackDiscountController.EnableTimedDiscounts(0f);
			// A zero duration ends the discount; the frames let the handler notice and restore the
			// price.
			OnlineGame.Frames(20);
			Assert.Equal(60, gold.DiamondsCost);
			Assert.Equal("60", price.text);
		}

		[Fact]
		public void TheCardsOfTheDayAreCardsThePlayerOwnsAndCanStillLevelUp()
		{
			TestGame.BeatFirstTerritory();
			// Raising two owned cards to level 4 gives the offer cards it may have to leave out.
			Player.GetCardByName("healer").SetLevel(4);
			Player.GetCardByName("knight").SetLevel(4);
			OpenMain();

			var offered = _view.Shop.GetComponentsInChildren<ShopItemPresenter>();
			Assert.NotEmpty(System.Array.FindAll(offered, tile => tile.Item is CardShopItem));
			foreach (var tile in offered)
			{
				var item = tile.Item as CardShopItem;
				// A tile that isn't a card offer passes; the card name is the failure message.
				Assert.True(item == null || Player.OwnsCard(item.CardName) && !Player.GetCardByName(item.CardName).ReachedMaxLevel, item?.CardName);
			}
		}

		[Fact]
		public void AVideoSpeedsUpAnUnlockingSlotPackForFreeOncePerInterval()
		{
			RootController.Instance.PropertiesManager.GetOverriddenProperties("gamesparks")
				.SetProperties(new Dictionary<string, string> { { "bronze.upspeedVideoHours", "2" } });
			// Two test videos are available, so running out of videos is not what hides the button
			// later.
			AdColony.VideoAds.TestVideos = 2;
			try
			{
				OpenMain();
				CardPack opened = null;
				CardPacks.CardPackOpenedEvent += (slot, pack) => opened = pack;
				CardPacks.AddCardPackPromise(CardPackType.Bronze);
				CardPacks.StartOpeningSlot(0);
				OnlineGame.Frames(1);

				Click(_view.Slots.GetSlotPresenter(0), "button");
				OnlineGame.Frames(3);
				var alert = _view.ShownAlert<OpenPackAlert>();
				Assert.True(alert.transform.Find("upspeedButton").gameObject.activeSelf);
				alert.OnUpspeedButtonClicked();
				OnlineGame.Frames(25);

				// The video opens the pack without spending any of the 50 diamonds and uses up the
				// speed-up for the interval.
				Assert.Equal(50, Player.Diamonds);
				Assert.NotNull(opened);
				Assert.False(CardPacks.UpspeedPackAvailable);
				ShowPackToTheEnd(opened);

				CardPacks.AddCardPackPromise(CardPackType.Bronze);
				CardPacks.StartOpeningSlot(0);
				Click(_view.Slots.GetSlotPresenter(0), "button");
				OnlineGame.Frames(3);
				// Within the same interval the next pack's alert no longer offers the video.
				Assert.False(_view.ShownAlert<OpenPackAlert>().transform.Find("upspeedButton").gameObject.activeSelf);
			}
			finally
			{
				// TestVideos is static, so it is reset even when an assert fails.
				AdColony.VideoAds.TestVideos = 0;
			}
		}

		[Fact]
		public void TheTabBarBadgesNewCardsUntilTheCollectionIsSeenAndAClaimableVictoryPack()
		{
			OpenMain();
			var cardsBadge = _view.CollectionButton.transform.Find("badge").gameObject;
			var shopBadge = _view.ShopButton.transform.Find("exclamationBadge").gameObject;
			_view.TabBar.ShowView(ViewController.ViewType.CardCollection);
			OnlineGame.Frames(5);
			// The collection has just been seen, so it has no new cards to badge.
			Assert.False(cardsBadge.activeSelf);

			Player.AddCard("assassin", CardFoundSource.Shop);
			for (int i = 0; i < 3; i++)
			{
				CardPacks.AddFreeVictoryPackProgress();
			}
			Assert.True(cardsBadge.activeSelf);
			Assert.Equal("1", _view.CollectionButton.transform.Find("badgeText").GetComponent<TextMeshProUGUI>().text);
			// Three victory progress steps make the victory pack claimable, which badges the shop
			// tab.
			Assert.True(shopBadge.activeSelf);

			_view.TabBar.ShowView(ViewController.ViewType.Shop);
			OnlineGame.Frames(5);
			_view.CollectionButton.GetComponentInChildren<Button>().onClick.Invoke();
			OnlineGame.Frames(5);
			// Going to the collection through its tab button marks the new card as seen.
			Assert.False(cardsBadge.activeSelf);
		}

		[Fact]
		public void AListScrollsDuringASwipeOnlyOnceTheSwipeGoesItsWay()
		{
			var swipe = new GameObject("Views").AddComponent<MELROREN.Swiping.ViewSwipeHandler>();
			var list = new GameObject("List");
			// The list is inactive when the disabler is added, so its handler field can be set
			// before the component first runs on activation.
			list.SetActive(false);
			var disabler = list.AddComponent<MELROREN.Swiping.ScrollDuringDragDisabler>();
			EngineHost.SetField(disabler, "swipeHandler", swipe);
			list.SetActive(true);
			// The test adds no ScrollRect, so it comes with the disabler.
			var scrollRect = list.GetComponent<ScrollRect>();
			scrollRect.horizontal = false;
			var drag = new UnityEngine.EventSystems.PointerEventData(null) { pressPosition = Vector2.zero };

			drag.position = new Vector2(3, 0);
			// Scrolling is off while a drag's direction is still undecided or points across the
			// list.
			swipe.OnDrag(drag);
			Assert.False(scrollRect.enabled);
			drag.position = new Vector2(30, 5);
			swipe.OnDrag(drag);
			Assert.False(scrollRect.enabled);
			swipe.OnEndDrag(drag);

			drag.position = new Vector2(0, 3);
			swipe.OnDrag(drag);
			// A short vertical drag that ends restores scrolling.
			swipe.OnEndDrag(drag);
			Assert.True(scrollRect.enabled);

			drag.position = new Vector2(2, 30);
			// A clearly vertical drag goes the list's way, so scrolling stays on.
			swipe.OnDrag(drag);
			Assert.True(scrollRect.enabled);
		}
	}
}
