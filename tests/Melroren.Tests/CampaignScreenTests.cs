/*
 * Drives the main screen's campaign map, alerts and tutorials as a player would. It then checks
 * scene loads, battle data, tutorial progress, badges and the rating request. Each test starts
 * from a new device and a started game. MainView builds or opens the screen, and OnlineGame.Frames
 * advances frames so clicks, alerts and animations take effect before the asserts. Battles are
 * judged by the scene the loader made active and the BattleSceneData it holds, without being
 * played. Progress that battles would bring is set directly through the checkpoint, tutorial and
 * card pack controllers.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.SceneLoading;
using MELROREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class CampaignScreenTests
	{
		public CampaignScreenTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		private static CampaignController Campaign
		{
			get { return RootController.Instance.CampaignController; }
		}

		/// <summary>
		/// Fails the test unless a checkpoint alert is showing, then returns that alert so callers
		/// can read its buttons and texts.
		/// </summary>
		private static CheckpointAlert ShownCheckpointAlert()
		{
			Assert.True(AlertController.Instance.IsAlertShowing<CheckpointAlert>());
			return OnlineGame.Alert<CheckpointAlert>();
		}

		[Fact]
		public void CheckpointChosenOnTheMapStartsItsBattle()
		{
			var scene = MainView.Create();
			OnlineGame.Frames(2);

			// Territory 1 is still locked in a new game, so clicking it shows no alert and its
			// first checkpoint marker stays hidden.
			scene.Click(scene.Territory(1));
			OnlineGame.Frames(2);
			Assert.False(AlertController.Instance.IsAlertShowing());
			Assert.False(scene.Territory(1).CheckpointPresenters[0].gameObject.activeSelf);

			scene.Click(scene.Territory(0));
			OnlineGame.Frames(2);
			CheckpointAlert alert = ShownCheckpointAlert();
			// In a new game, the alert for territory 0 cannot step on to a next territory.
			Assert.False(alert.transform.Find("nextButton").GetComponent<Button>().interactable);
			Assert.Equal("+15", alert.transform.Find("coinsAmount").GetComponent<TextMeshProUGUI>().text);

			alert.OnBattleClicked();
			OnlineGame.Frames(1);

			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			var data = (BattleSceneData)Loader.CurrentSceneData;
			Assert.Same(Campaign.GetCheckpoint(0, 0), data.Checkpoint);
			// Names are sorted because only the set of opponent cards is asserted, not the order
			// of the stack.
			var opponentCards = data.Opponent.Stack.ConvertAll(card => card.Name);
			opponentCards.Sort();
			Assert.Equal(new List<string> { "archer", "dragon", "guard", "healer", "knight", "scout", "shaman", "warrior" }, opponentCards);
		}

		[Fact]
		public void BeatenBossUnlocksTheNextTerritoryWhichTheMapShowsWithItsTutorial()
		{
			var first = Campaign.GetTerritory(0);
			// Winning checkpoint 0 twice and losing checkpoint 1 leaves the territory at
			// checkpoint 1. A win there still keeps territory 1 locked; only the checkpoint 2 win
			// unlocks it.
			first.GetCheckpoint(0).BattleEnded(true);
			first.GetCheckpoint(0).BattleEnded(true);
			first.GetCheckpoint(1).BattleEnded(false);
			Assert.Equal(1, first.CurrentCheckpoint);
			first.GetCheckpoint(1).BattleEnded(true);
			Assert.False(Campaign.GetTerritory(1).IsUnlocked);
			first.GetCheckpoint(2).BattleEnded(true);
			var scene = MainView.Create();
			OnlineGame.Frames(2);
			// The map is created after the unlock, so it shows territory 1's first checkpoint.
			Assert.True(scene.Territory(1).CheckpointPresenters[0].gameObject.activeSelf);

			scene.Click(scene.Territory(0));
			OnlineGame.Frames(2);
			CheckpointAlert alert = ShownCheckpointAlert();
			Button previous = alert.transform.Find("previousButton").GetComponent<Button>();
			Button next = alert.transform.Find("nextButton").GetComponent<Button>();
			Assert.True(next.interactable);
			Assert.False(previous.interactable);

			// Stepping to territory 1 swaps which button is usable and starts the battleground
			// tutorial; four screen clicks finish that tutorial.
			alert.FireNextClickedEvent();
			OnlineGame.Frames(2);
			Assert.False(next.interactable);
			Assert.True(previous.interactable);
			Assert.Equal("BattlegroundTutorial", RootController.Instance.TutorialController.CurrentTutorial);
			for (int step = 0; step < 4; step++)
			{
				scene.Tutorial.OnScreenClicked();
			}
			Assert.True(RootController.Instance.TutorialController.HasFinishedTutorial("BattlegroundTutorial"));

			alert.OnBattleClicked();
			OnlineGame.Frames(1);
			// The alert now points at territory 1, so its battle gets checkpoint (1, 0).
			Assert.Same(Campaign.GetCheckpoint(1, 0), ((BattleSceneData)Loader.CurrentSceneData).Checkpoint);
		}

		[Fact]
		public void CardPacksTutorialStepsThroughOpeningTheTutorialPackWonInTheFirstBattle()
		{
			// The first campaign win gives the tutorial pack, as the checkpoint battle applies it.
			var tutorials = RootController.Instance.TutorialController;
			tutorials.IsTutorialCardPack2Given = true;
			CardPackRootController cardPacks = RootController.Instance.CardPackController;
			cardPacks.AddCardPackPromise(CardPackType.Tutorial2, 1);
			// Collects exceptions logged while the tutorial runs; it is disposed before its
			// messages are checked.
			var exceptions = new LoggedExceptions();
			var view = OpenMain();

			Assert.Equal("CardPacksTutorial", tutorials.CurrentTutorial);
			Transform pointer = view.Tutorial.transform.Find("pointer");
			Assert.Equal(view.Tutorial.transform.Find("cardPackSlot0").position, pointer.position);
			view.Tutorial.OnScreenClicked();
			view.Tutorial.OnScreenClicked();
			// After two clicks the click catcher is off, so the slot button underneath receives
			// the next clicks.
			Assert.False(view.Tutorial.transform.Find("screenClickCatcher").gameObject.activeSelf);

			view.Slots.GetSlotPresenter(0).transform.Find("button").GetComponent<Button>().onClick.Invoke();
			OnlineGame.Frames(3);
			// The first action on the pack alert starts unlocking the tutorial pack; the second
			// action, on the reopened alert, opens it.
			view.ShownAlert<OpenPackAlert>().OnActionButtonClicked();
			OnlineGame.Frames(3);
			Assert.True(cardPacks.GetPromise(0).IsUnlocking);
			view.Slots.GetSlotPresenter(0).transform.Find("button").GetComponent<Button>().onClick.Invoke();
			OnlineGame.Frames(3);
			view.ShownAlert<OpenPackAlert>().OnActionButtonClicked();
			OnlineGame.Frames(15);

			Assert.True(tutorials.HasFinishedTutorial("CardPacksTutorial"));
			Assert.Same(view.CardPack, view.Navigation.TargetView);
			// Steps through the opened cards until navigation leaves the card pack view. The loop
			// stops after ten rounds, so a stuck view fails the assert below instead of looping
			// forever.
			for (int i = 0; i < 10 && view.Navigation.TargetView == view.CardPack; i++)
			{
				view.CardPack.OnScreenClicked();
				view.CardPack.OnContinueClicked();
				OnlineGame.Frames(10);
			}
			Assert.Same(view.Campaign, view.Navigation.TargetView);

			// Back on the campaign tab, the tutorial shows the store badge and then the collection
			// badge, one screen click each, and then ends.
			Assert.True(view.ShopButton.transform.Find("storeButtonBadge").gameObject.activeSelf);
			view.Tutorial.OnScreenClicked();
			Assert.True(view.CollectionButton.transform.Find("cardCollectionButtonBadge").gameObject.activeSelf);
			view.Tutorial.OnScreenClicked();
			Assert.Null(tutorials.CurrentTutorial);
			Assert.True(tutorials.StoreBadgeShown && tutorials.CardCollectionBadgeShown);
			exceptions.Dispose();
			Assert.Empty(exceptions.Messages);
		}

		// Its own pack or another already unlocking, the tutorial goes on to the speed-up, which opens the tutorial pack.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void CardPacksTutorialGoesOnToTheSpeedUpWhenAPackIsAlreadyUnlocking(bool anotherPack)
		{
			var tutorials = RootController.Instance.TutorialController;
			tutorials.IsTutorialCardPack2Given = true;
			CardPackRootController cardPacks = RootController.Instance.CardPackController;
			cardPacks.AddCardPackPromise(CardPackType.Tutorial2, 1);
			// With another pack, the Platinum promise sits in slot 1 and that slot starts
			// unlocking; without it, the tutorial pack's own slot 0 does.
			if (anotherPack)
			{
				cardPacks.AddCardPackPromise(CardPackType.Platinum, 1);
			}
			cardPacks.StartOpeningSlot(anotherPack ? 1 : 0);
			var view = OpenMain();

			view.Tutorial.OnScreenClicked();
			view.Tutorial.OnScreenClicked();
			// In both cases, one action on slot 0's alert is enough to finish the tutorial.
			view.Slots.GetSlotPresenter(0).transform.Find("button").GetComponent<Button>().onClick.Invoke();
			OnlineGame.Frames(3);
			view.ShownAlert<OpenPackAlert>().OnActionButtonClicked();
			OnlineGame.Frames(15);

			Assert.True(tutorials.HasFinishedTutorial("CardPacksTutorial"));
		}

		[Fact]
		public void AfterTheCardPacksTutorialTheCampaignTabRunsThePackDiscountTutorialThenAsksForARating()
		{
			var tutorials = RootController.Instance.TutorialController;
			// These tokens are expected to be consumed by the end, once the rating has been given.
			RootController.Instance.WebController.LastUserPropsResponse["adjust_tokens"] = "battle_won,pack_opened";
			var view = MainView.Open();
			// Switching to the shop and back re-shows the campaign tab, which is when tutorials
			// and the rating request get their chance to start.
			System.Action showCampaign = () =>
			{
				view.TabBar.ShowView(ViewController.ViewType.Shop);
				OnlineGame.Frames(5);
				view.TabBar.ShowView(ViewController.ViewType.Campaign);
				OnlineGame.Frames(5);
			};

			// A new game starts no tutorial and asks for no rating.
			showCampaign();
			Assert.Null(tutorials.CurrentTutorial);
			Assert.Null(view.ShownAlert<RatingRequestAlert>());

			// The tutorial pack was won and opened in the card-packs tutorial, whose badge steps run on the campaign tab.
			tutorials.IsTutorialCardPack2Given = true;
			tutorials.StartTutorial("CardPacksTutorial");
			// Finished but not yet ended, the card-packs tutorial still holds back the rating
			// request.
			tutorials.MarkCurrentTutorialAsFinished();
			showCampaign();
			Assert.Null(view.ShownAlert<RatingRequestAlert>());
			tutorials.EndCurrentTutorial(true);
			showCampaign();
			// Ending it lets the next campaign show start the pack discount tutorial, which makes
			// discounts timed and ends after one click.
			Assert.Equal("CardPackDiscountTutorial", tutorials.CurrentTutorial);
			Assert.True(RootController.Instance.CardPackDiscountController.DiscountsAreTimed);
			view.Tutorial.OnScreenClicked();
			Assert.True(tutorials.HasFinishedTutorial("CardPackDiscountTutorial"));
			Assert.Null(view.ShownAlert<RatingRequestAlert>());

			// Only the campaign show after the discount tutorial asks for a rating; answering yes
			// twice gives the rating and uses up the tokens.
			showCampaign();
			view.ShownAlert<RatingRequestAlert>().OnYesClicked();
			OnlineGame.Frames(2);
			view.ShownAlert<RatingAnswerYesAlert>().OnYesClicked();
			Assert.True(RootController.Instance.RateGameController.HasGivenRating);
			Assert.False(RootController.Instance.RateGameController.HasTokensToConsume());
		}

		/// <summary>
		/// Opens the main view, shows its campaign tab and waits five frames for the tab to settle.
		/// </summary>
		private static MainView OpenMain()
		{
			var view = MainView.Open();
			view.TabBar.ShowView(ViewController.ViewType.Campaign);
			OnlineGame.Frames(5);
			return view;
		}

		/// <summary>
		/// Collects every component of type T under the parent, including nested ones, maps each to
		/// a name and sorts the names, so comparisons ignore presenter order.
		/// </summary>
		private static List<string> CardNames<T>(Transform parent, System.Func<T, string> name) where T : Component
		{
			var names = new List<T>(parent.GetComponentsInChildren<T>()).ConvertAll(card => name(card));
			names.Sort();
			return names;
		}

		[Fact]
		public void FocusedTerritoryShowsItsNewCardsAllOfThemInTheAlertAndClosingItGoesBackToTheOverview()
		{
			// With the first territory beaten, territory 1 is open and has new cards to show.
			TestGame.BeatFirstTerritory();
			MainView view = OpenMain();
			Transform territoryCards = view.Map.transform.Find("cardsParent");

			view.Click(view.Territory(1));
			OnlineGame.Frames(15);
			// Focusing territory 1 shows its four new cards on the map and fades territory 0 to
			// alpha 0.
			Assert.Equal(new List<string> { "alchemist", "assassin", "berserker", "phoenix" }, CardNames<WorldmapCardPresenter>(territoryCards, card => card.Card.BaseKey));
			Assert.Equal(0f, view.Territory(0).ChildCanvasGroup.alpha);

			view.Map.GetComponent<MapViewDirector>().OnShowAllCardsClicked();
			OnlineGame.Frames(2);
			var allCards = view.ShownAlert<CardsInBattlegroundAlert>();
			// The all-cards alert lists 12 cards, more than the four shown on the map.
			Assert.Equal(12, CardNames<UICardPresenter>(allCards.transform.Find("cardsParent"), card => card.Card.Name).Count);
			allCards.Hide();
			ShownCheckpointAlert().Hide();
			OnlineGame.Frames(15);

			// Closing both alerts ends the focus: the map cards are removed and territory 1
			// returns to full alpha.
			Assert.Empty(territoryCards.GetComponentsInChildren<WorldmapCardPresenter>());
			Assert.Equal(1f, view.Territory(1).ChildCanvasGroup.alpha);
			view.Click(view.Territory(0));
			OnlineGame.Frames(2);
			// Clicking territory 0 afterwards shows its own alert, which has no previous territory
			// to step back to.
			Assert.False(ShownCheckpointAlert().transform.Find("previousButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void EnduranceOpensFromTheCampaignTabOnceUnlockedAndIsThenSeen()
		{
			MainView view = OpenMain();
			Button endurance = view.Campaign.transform.Find("enduranceButton").GetComponent<Button>();
			GameObject badge = view.TabBar.transform.parent.Find("CampaignButton/exclamationBadge").gameObject;
			// The endurance button stays disabled until the player levels up.
			Assert.False(endurance.interactable);

			var player = RootController.Instance.Player;
			// Adds exactly the XP for the next level, then re-shows the tab so the campaign view
			// refreshes the button and the tab badge.
			player.AddXP((int)player.XPForNextLevel);
			view.TabBar.ShowView(ViewController.ViewType.Shop);
			OnlineGame.Frames(5);
			view.TabBar.ShowView(ViewController.ViewType.Campaign);
			OnlineGame.Frames(5);
			Assert.True(badge.activeSelf);
			Assert.True(endurance.interactable);

			// The click clears the badge at once, and the EnduranceMode scene is active one frame
			// later.
			view.Campaign.OnEnduranceClicked();
			Assert.False(badge.activeSelf);
			OnlineGame.Frames(1);
			Assert.Equal("EnduranceMode", SceneManager.GetActiveScene().name);
		}
	}
}
