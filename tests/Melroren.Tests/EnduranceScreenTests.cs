/*
 * Builds the EnduranceMode scene by hand and drives its tier and deck screens. The tests check how
 * endurance battles start, are refused, won, rewarded and reset. EnduranceScene wires the pager's
 * two views, the tier list and the alerts, while UseInDeck, DeckPresenters and FillDeck do what
 * the player's deck-screen clicks do. The constructor gives each test a new device and a started
 * game, and xUnit calls Dispose after each test to stop the exception log the tests check at their
 * end. Battle outcomes are applied directly through the endurance controller instead of being
 * played.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.SceneLoading;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class EnduranceScreenTests : IDisposable
	{
		/// <summary>
		/// As a field it is created before the constructor body runs, so exceptions are logged from
		/// then until Dispose.
		/// </summary>
		private readonly LoggedExceptions _exceptions = new LoggedExceptions();

		public EnduranceScreenTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		public void Dispose()
		{
			_exceptions.Dispose();
		}

		private static EnduranceController Endurance
		{
			get { return RootController.Instance.EnduranceController; }
		}

		/// <summary>
		/// The EnduranceMode scene as it holds its objects: the pager with the tier view (the tier list in its scroll view)
		/// and the endurance deck view, whose card prefab is an endurance collection card.
		/// </summary>
		private class EnduranceScene
		{
			public EnduranceTierViewController Tiers;
			public EnduranceDeckViewController Deck;
			public RectTransform TierList;
			public Transform CollectionSection;
			public AlertController Alerts;

			public static EnduranceScene Create()
			{
				var scene = new EnduranceScene();
				var root = new GameObject("EnduranceMode", typeof(RectTransform));
				// Kept inactive while being built so no scene component starts before its fields
				// are wired; it is activated at the end.
				root.SetActive(false);
				var objects = new SceneObjects()
					.Length("frameImages2D", 4).Length("backImages2D", 4).Length("frameImages3D", 4).Length("backImages3D", 4)
					.Length("TraitIconController.specialIconHandles", 0).Length("tracks", 0).Length("packImages", 3);
				objects.Share(BattleView.TraitIcons(objects));

				var tierPrefab = objects.Add<EnduranceTierPresenter>("Tier", objects.PrefabRoot);
				tierPrefab.gameObject.AddComponent<RectTransform>();
				// Tier presenters flip along a curve from 0 to 180 over 0.5 s.
				EngineHost.SetField(tierPrefab, "flipCurve", AnimationCurve.Linear(0f, 0f, 1f, 180f));
				EngineHost.SetField(tierPrefab, "flipDuration", 0.5f);
				var cardPrefab = objects.Add<EnduranceCollectionCardPresenter>("Card", objects.PrefabRoot);

				var navigation = BattleView.New<NavigationController>("Navigation", root.transform);
				scene.Tiers = BattleView.New<EnduranceTierViewController>("Tiers", navigation.transform);
				var tiersPresenter = BattleView.New<EnduranceTiersPresenter>("TierList", scene.Tiers.transform);
				EngineHost.SetField(tiersPresenter, "tierPrefab", tierPrefab);
				EngineHost.SetField(scene.Tiers, "tiersPresenter", objects.Fill(tiersPresenter));
				// The tier list scrolls only vertically: a 300 by 300 viewport over 1000 units of
				// content.
				var scrollRect = tiersPresenter.transform.Find("scroller").GetComponent<ScrollRect>();
				scrollRect.horizontal = false;
				scrollRect.viewport = (RectTransform)scrollRect.transform;
				scrollRect.viewport.sizeDelta = new Vector2(300, 300);
				scrollRect.content = scene.TierList = (RectTransform)tiersPresenter.transform.Find("tierList");
				scrollRect.content.sizeDelta = new Vector2(300, 1000);
				objects.Fill(scene.Tiers);

				scene.Deck = BattleView.New<EnduranceDeckViewController>("Deck", navigation.transform);
				EngineHost.SetField(scene.Deck, "cardPrefab", cardPrefab);
				objects.Fill(scene.Deck);
				scene.CollectionSection = scene.Deck.transform.Find("collectionSection");

				foreach (ViewController view in new ViewController[] { scene.Tiers, scene.Deck })
				{
					view.GetComponentInChildren<UIAnimation>(true).enabled = false;
				}
				// The navigation pages between the tier and deck views and starts on the tiers.
				EngineHost.SetField(navigation, "views", new List<ViewController> { scene.Tiers, scene.Deck });
				EngineHost.SetField(navigation, "initialView", ViewController.ViewType.EnduranceTiers);
				scene.Alerts = BattleView.Alerts(objects, root.transform, MainView.GenericAlertPrefab(objects));

				root.SetActive(true);
				return scene;
			}

			public EnduranceTierPresenter Tier(int index)
			{
				// Tiers are laid out in reverse, so tier 0 is the last child. For example, with 10
				// tiers, index 1 is child 8.
				return TierList.GetChild(TierList.childCount - 1 - index).GetComponent<EnduranceTierPresenter>();
			}
		}

		/// <summary>Uses the card on the deck screen in place of the deck's card at the index, as the player does.</summary>
		private static void UseInDeck(EnduranceScene scene, BaseCollectionCardPresenter card, BaseCollectionCardPresenter deckCard)
		{
			// The first click selects the card, the second uses it and the third places it on the
			// deck card. Ending the preview and refreshing the presenters then does what the
			// preview's animation would.
			scene.Deck.OnCardClicked(card);
			scene.Deck.OnCardClicked(card);
			scene.Deck.OnCardClicked(deckCard);
			scene.Deck.TurnOffPreview();
			scene.Deck.UpdatePresentersAfterSwitch();
		}

		private static List<BaseCollectionCardPresenter> DeckPresenters(EnduranceScene scene)
		{
			var deckPresenters = new List<BaseCollectionCardPresenter>();
			// The top row comes first, then the bottom row, so index 0 is the first deck place of
			// the top row.
			foreach (Transform row in new[] { scene.Deck.transform.Find("topBattleDeckRow"), scene.Deck.transform.Find("bottomBattleDeckRow") })
			{
				deckPresenters.AddRange(row.GetComponentsInChildren<BaseCollectionCardPresenter>());
			}
			return deckPresenters;
		}

		/// <summary>
		/// Puts each card of the collection into the deck as the player does: a click selects it, a second click uses it,
		/// a click on a free deck place puts it there; the preview's use animation then ends the preview.
		/// </summary>
		private static void FillDeck(EnduranceScene scene)
		{
			foreach (var deckCard in DeckPresenters(scene))
			{
				// The collection's first card is looked up again on each pass, so each deck place
				// takes whichever card comes first in the collection at that moment.
				UseInDeck(scene, scene.CollectionSection.GetComponentInChildren<BaseCollectionCardPresenter>(), deckCard);
			}
		}

		[Fact]
		public void TierBattleStartedFromTheDeckIsWonRewardedOnTheTierScreenAndTheEvenTierRewardRerolled()
		{
			var scene = EnduranceScene.Create();
			OnlineGame.Frames(5);
			// There is one tier presenter per endurance tier, and tier 1 is locked before any win.
			Assert.Equal(Endurance.TierCount, scene.TierList.childCount);
			Assert.True(scene.Tier(1).transform.Find("tierLock").gameObject.activeSelf);

			scene.Tiers.OnBattleClicked();
			OnlineGame.Frames(5);
			FillDeck(scene);
			Assert.Equal(8, Endurance.EnduranceBattleDeck.Count);
			List<string> deck = Endurance.EnduranceBattleDeck.ToCardNames();

			// The battle scene receives the deck, in order, as the player's stack, plus an 8-card
			// opponent.
			scene.Deck.OnBattleClicked();
			OnlineGame.Frames(1);
			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			var data = (EnduranceBattleSceneData)Loader.CurrentSceneData;
			Assert.Equal(deck, data.Player.Stack.ConvertAll(card => card.Name));
			Assert.Equal(8, data.Opponent.Stack.Count);
			Assert.True(Endurance.HasStarted);

			// The battle is won as the endurance battle controller applies it: the played card is used, the tier won.
			Endurance.SetCardUsed(deck[0]);
			Endurance.BattleWon();
			var cardPacks = RootController.Instance.CardPackController;
			// The first tier's pack type comes from the first reward list and fills the first
			// occupied slot.
			Assert.Contains(cardPacks.GetOccupiedSlots()[0].Type, Endurance.CardPackRewards[0]);
			// the odd tier's pack waits in its slot: it is unlocked and opened there
			foreach (CardPackPromise promise in cardPacks.GetOccupiedSlots())
			{
				cardPacks.StartOpeningSlot(promise.OccupiedSlotIndex);
				cardPacks.OpenPack(promise.OccupiedSlotIndex);
			}
			// Once every slot has been opened, GetOccupiedSlots returns null rather than an empty
			// list.
			Assert.Null(cardPacks.GetOccupiedSlots());

			RegularLoader.LoadScene("EnduranceMode");
			OnlineGame.Frames(1);
			// The scene is rebuilt after the load, and 40 frames give the tier screen time to show
			// the win.
			scene = EnduranceScene.Create();
			OnlineGame.Frames(40);
			// The tier screen has moved past the won tier: its rewards are checked off and tier 1
			// is unlocked.
			Assert.Equal(1, Endurance.PreviousTierIndex);
			Assert.True(scene.Tiers.CanvasGroup.blocksRaycasts);
			Assert.True(scene.Tier(0).transform.Find("rewardsCheckmark").gameObject.activeSelf);
			Assert.False(scene.Tier(1).transform.Find("tierLock").gameObject.activeSelf);

			// The second win is on the even tier, whose pack is given at once.
			Endurance.BattleWon();
			// the even tier's pack is given at once, and its victory screen shows cards only
			Assert.All(Endurance.EvenPackReward.Effects, effect => Assert.Equal(EffectTypes.Card, effect.Type));
			CardPackType won = Endurance.EvenPackReward.Properties.PackType;
			long diamonds = RootController.Instance.Player.Diamonds;
			// A reroll costs 10 diamonds and gives a pack type no lower than the won one and no
			// higher than EndurancePlatinum, in enum order.
			Endurance.RerollReward();

			Assert.Equal(diamonds - 10, RootController.Instance.Player.Diamonds);
			CardPackType rerolled = Endurance.EvenPackReward.Properties.PackType;
			Assert.InRange(rerolled, won, CardPackType.EndurancePlatinum);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void DeckScreenRefusesABattleWithAUsedCardAndAsksFirstWhenTheTiersPackFindsNoFreeSlot()
		{
			// Adds a card so the collection still holds one to swap in for the used card.
			RootController.Instance.Player.AddCard("assassin", CardFoundSource.Campaign);
			var scene = EnduranceScene.Create();
			OnlineGame.Frames(5);
			scene.Tiers.OnBattleClicked();
			OnlineGame.Frames(5);
			FillDeck(scene);
			string used = Endurance.EnduranceBattleDeck[0].Name;
			Endurance.SetCardUsed(used);
			scene.Deck.UpdatePresentersAfterSwitch();
			BaseCollectionCardPresenter usedInDeck = DeckPresenters(scene)[0];
			// A used card in the deck shows its lock overlay.
			Assert.True(usedInDeck.transform.Find("lockOverlay").gameObject.activeSelf);

			scene.Deck.OnBattleClicked();
			OnlineGame.Frames(2);
			// With a used card in the deck, the battle is refused with a generic alert, and its
			// first button closes that alert.
			Assert.True(scene.Alerts.IsAlertShowing<GenericAlert>());
			MainView.ClickGenericAlertButton(scene.Alerts, 0);
			OnlineGame.Frames(2);

			UseInDeck(scene, scene.CollectionSection.GetComponentInChildren<BaseCollectionCardPresenter>(), usedInDeck);
			Assert.DoesNotContain(used, Endurance.EnduranceBattleDeck.ToCardNames());
			// Four bronze promises fill the pack slots, so the tier's pack would find no free
			// slot.
			for (int i = 0; i < 4; i++)
			{
				RootController.Instance.CardPackController.AddCardPackPromise(CardPackType.Bronze);
			}
			scene.Deck.OnBattleClicked();
			OnlineGame.Frames(2);
			Assert.True(scene.Alerts.IsAlertShowing<GenericAlert>());
			Assert.NotEqual("BattleView", SceneManager.GetActiveScene().name);

			// This time the alert's first button goes on to the battle anyway.
			MainView.ClickGenericAlertButton(scene.Alerts, 0);
			OnlineGame.Frames(1);
			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void TierScreenResetsAStartedRunForItsDiamonds()
		{
			// Starting and winning a battle leaves a started run, which the tier screen offers to
			// reset for diamonds.
			Endurance.StartBattle();
			Endurance.BattleWon();
			var scene = EnduranceScene.Create();
			OnlineGame.Frames(40);
			Button paidReset = scene.Tiers.transform.Find("resetPaidButton").GetComponent<Button>();
			Assert.True(paidReset.gameObject.activeSelf && paidReset.interactable);
			int cost = Endurance.ResetCost;
			// The reset cost stays within 1 to 10 diamonds.
			Assert.InRange(cost, 1, 10);

			scene.Tiers.OnPaidResetClicked();
			OnlineGame.Frames(2);
			MainView.ClickGenericAlertButton(scene.Alerts, 0);
			OnlineGame.Frames(2);

			// The balance check expects a new device to start with 50 diamonds. After the reset
			// the run is back at tier 0 with tier 1 locked, and the paid reset is no longer
			// usable.
			Assert.Equal(50 - cost, RootController.Instance.Player.Diamonds);
			Assert.Equal(0, Endurance.CurrentTierIndex);
			Assert.True(scene.Tier(1).transform.Find("tierLock").gameObject.activeSelf);
			Assert.False(paidReset.interactable);
		}
	}
}
