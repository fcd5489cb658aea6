/*
 * Plays whole battles in a BattleView scene built by hand. Each test starts a new game and loads
 * one kind of battle: checkpoint, endurance, tournament or tutorial. It drives the battle with
 * card drags, button handlers and timed frames, then checks the counts, rewards and the scene the
 * game lands in. Every test ends by asserting that no logged exception messages were collected.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using MELROREN.Battle;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.EndOfBattle;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Tutorial;
using IXBERO.AlertSystem;
using MELROREN;
using MELROREN.SceneLoading;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class BattleTests : IDisposable
	{
		/// <summary>
		/// Collects logged exception messages for the whole test; it is disposed through
		/// IDisposable, which xUnit calls after each test.
		/// </summary>
		private readonly LoggedExceptions _exceptions = new LoggedExceptions();

		public BattleTests()
		{
			// Runs before every test, since xUnit makes a new instance for each one.
			TestGame.NewDevice();
		}

		public void Dispose()
		{
			_exceptions.Dispose();
		}

		/// <summary>
		/// An opponent with an empty deck can play no card, so the battle turns on health alone: 30
		/// falls to one deployed card, while 1000 outlasts the battle clock and the player loses on
		/// time.
		/// </summary>
		private static BattlePlayer OpponentWithoutCards(float health)
		{
			return BattlePlayer.CreateFromDeck(new List<PlayerCard>(), health, false);
		}

		// The data CheckpointAlert.StartBattle loads the battle with.
		private static BattleSceneData CheckpointBattle(CheckpointData checkpoint, BattlePlayer opponent)
		{
			return new BattleSceneData(BattlePlayer.CreatePlayerBattlePlayer(RootController.Instance.Player), opponent, checkpoint);
		}

		/// <summary>
		/// Finds the end screen of type T under the end-of-battle presenter even while it is
		/// inactive, and waits for it to turn active. It then clicks it and runs one more frame, so
		/// any scene load the click asks for has taken effect before the caller reads the active
		/// scene.
		/// </summary>
		private static void LeaveThroughEndScreen<T>(BattleView view, Action<T> clickContinue) where T : Component
		{
			var screen = view.Controller.EndOfBattlePresenter.GetComponentInChildren<T>(true);
			BattleView.RunUntil(() => screen.gameObject.activeInHierarchy);
			clickContinue(screen);
			EngineHost.Frame(0.1f);
		}

		[Fact]
		public void CheckpointBattleWonByTheDeployedCardCountsTheWinGivesCoinsAndAPackAndGoesToMain()
		{
			TestGame.Start();
			var root = RootController.Instance;
			var checkpoint = root.CampaignController.GetCheckpoint(0, 0);
			long coins = root.Player.Coins;
			var view = BattleView.Load(CheckpointBattle(checkpoint, OpponentWithoutCards(30)));

			// The entry point chose the checkpoint controller for this scene data.
			Assert.Same(view.Checkpoint, view.Controller);
			// The first hand card goes into the middle of the three table slots.
			view.DragCard(0, 1);
			Assert.NotNull(view.Checkpoint.Player.Table[1]);
			BattleView.RunUntil(() => view.Checkpoint.IsEnded);

			Assert.True(view.Checkpoint.Opponent.IsDead);
			Assert.Equal(1, checkpoint.TimesWon);
			// The coins rose by exactly the checkpoint's reward, measured against the amount read
			// before the battle loaded.
			Assert.Equal(coins + checkpoint.Properties.CoinRewardAmount, root.Player.Coins);
			Assert.Equal(CardPackType.Tutorial2, root.CardPackController.GetOccupiedSlots()[0].Type);
			LeaveThroughEndScreen<VictoryScreenPresenter>(view, screen => screen.OnContinueButtonClicked());
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void BattleOutOfTimeGoesToTheSideWithMoreHealth()
		{
			TestGame.Start();
			var checkpoint = RootController.Instance.CampaignController.GetCheckpoint(0, 0);
			var view = BattleView.Load(CheckpointBattle(checkpoint, OpponentWithoutCards(1000)));

			// Allows 200 seconds instead of the default 120, because this battle only ends when
			// its clock runs out.
			BattleView.RunUntil(() => view.Checkpoint.IsEnded, 200);

			// Zero seconds left shows the battle ended on time, and the loss shows that the
			// player, with no card down, had less health than the opponent's 1000.
			Assert.Equal(0, view.Checkpoint.BattleSecondsLeft);
			Assert.Equal(1, checkpoint.TimesLost);
			LeaveThroughEndScreen<DefeatScreenPresenter>(view, screen => screen.OnContinueButtonClicked());
			Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void FirstBossBattleStartsAfterTheBossTutorial()
		{
			TestGame.Start();
			var boss = RootController.Instance.CampaignController.GetCheckpoint(0, 2);
			// Loaded by hand rather than through BattleView.Load, which waits for the battle to
			// start, because this battle waits for the tutorial.
			RegularLoader.LoadScene("BattleView", CheckpointBattle(boss, OpponentWithoutCards(30)));
			EngineHost.Frame(0.1f);
			var view = BattleView.Create();
			var tutorial = MonoBehaviourSingleton<TutorialPresenter>.Instance;

			// Five seconds in, the tutorial still holds the battle back; two screen clicks let it
			// start.
			BattleView.Run(5);
			Assert.False(view.Checkpoint.IsStarted);
			tutorial.OnScreenClicked();
			tutorial.OnScreenClicked();
			BattleView.RunUntil(() => view.Checkpoint.IsStarted);

			Assert.True(RootController.Instance.TutorialController.HasFinishedTutorial("BossBattleTutorial"));
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void AiOpponentPlaysItsCardsAndBeatsAPlayerWhoDoesNot()
		{
			TestGame.Start();
			var checkpoint = RootController.Instance.CampaignController.GetCheckpoint(0, 0);
			var view = BattleView.Load(CheckpointBattle(checkpoint, BattlePlayer.CreateOpponentForCheckpoint(checkpoint)));
			int played = 0;
			// Counts every card the AI puts down.
			view.Checkpoint.OnOpponentCardPlayedEvent += slot => played++;

			// The AI gets up to 170 seconds to beat the player.
			BattleView.RunUntil(() => view.Checkpoint.IsEnded, 170);

			Assert.True(played >= 3);
			Assert.True(view.Checkpoint.Player.IsDead);
			Assert.Equal(1, checkpoint.TimesLost);
			LeaveThroughEndScreen<DefeatScreenPresenter>(view, screen => screen.OnContinueButtonClicked());
			Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		// The player drags what its energy allows into free slots until the battle ends; the opponent's AI is off.
		private static void PlayerPlaysUntilTheEnd(BattleView view, List<PlayerCard> played)
		{
			var battle = view.Controller;
			battle.AiController.SetEnabled(false);
			BattleView.RunUntil(() =>
			{
				// Polled once per 0.1-second frame: the first hand card the player can play and
				// the first empty table slot.
				int hand = Array.FindIndex(battle.Player.Hand, card => card != null && battle.Player.CanPlayCard(card));
				int slot = Array.IndexOf(battle.Player.Table, null);
				// At most one card is played per frame, and it is recorded before the drag, while
				// the hand still holds it.
				if (!battle.IsEnded && hand >= 0 && slot >= 0)
				{
					played.Add(battle.Player.Hand[hand]);
					view.DragCard(hand, slot);
				}
				return battle.IsEnded;
			}, 170);
		}

		[Fact]
		public void EnduranceBattleWonMarksThePlayedCardsUsedGivesTheTiersPackAndShowsTheUsedCards()
		{
			TestGame.Start();
			var root = RootController.Instance;
			var endurance = root.EnduranceController;
			// The endurance deck is filled with the player's active deck before the battle player
			// is built from it.
			endurance.EnduranceBattleDeck.AddRange(root.Player.ActiveBattleDeck);
			// as EnduranceDeckViewController.StartBattle loads it
			var view = BattleView.Load(new EnduranceBattleSceneData(
				BattlePlayer.CreateFromDeck(endurance.EnduranceBattleDeck, root.Player.MaxHealth, true), endurance.StartBattle()));
			var played = new List<PlayerCard>();

			PlayerPlaysUntilTheEnd(view, played);

			Assert.True(view.Endurance.Opponent.IsDead);
			// Every card the player put down is marked used.
			Assert.All(played, card => Assert.True(endurance.CardIsUsed(card)));
			Assert.Equal(endurance.UnevenPackTypeReward, root.CardPackController.GetOccupiedSlots()[0].Type);
			// the first tier's pack went to a free slot: the used cards are shown, then the campaign
			LeaveThroughEndScreen<EnduranceVictoryScreenUnevenPresenter>(view, screen => screen.OnContinueButtonClicked());
			UnityEngine.Object.FindObjectOfType<EnduranceUsedCardsScreenPresenter>().OnContinueClicked();
			EngineHost.Frame(0.1f);
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			// After the Main view opens, five frames let the campaign view finish showing.
			var main = MainView.Open();
			OnlineGame.Frames(5);
			Assert.Equal(ViewStatus.Shown, main.Campaign.ViewStatus);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void TournamentBattleWonGainsTheTrophiesAndThePickedReward()
		{
			OnlineGame.NewServers();
			OnlineGame.Start();
			var root = RootController.Instance;
			var tournaments = root.GameSparksControllerGame.TournamentController;
			// as the register and join alerts do
			root.GameSparksControllerForever.Authenticator.Register("alice", "alice", "secret1", null);
			// Registration completes over frames, so the test waits for the login before entering
			// a tournament.
			BattleView.RunUntil(() => root.GameSparksControllerForever.Authenticator.IsLoggedIn);
			tournaments.EnterTournament(root.Player, null);
			BattleView.RunUntil(() => tournaments.HasTournament);
			TournamentLoader.LoadScene("BattleView", OnlinePlayer.CreateFromPlayer(root.Player), tournaments.CurrentTournament.League);
			// The tournament loader's scene data arrives over frames; only once it is in place do
			// one frame and Create build the scene.
			BattleView.RunUntil(() => Loader.CurrentSceneData is TournamentBattleSceneData);
			EngineHost.Frame(0.1f);
			var view = BattleView.Create();
			BattleView.RunUntil(() => view.Tournament.IsStarted);

			PlayerPlaysUntilTheEnd(view, new List<PlayerCard>());
			// Two more online frames run after the end, before the trophies are read.
			OnlineGame.Frames(2);

			Assert.True(view.Tournament.Opponent.IsDead);
			// The tournament's trophies equal exactly one win's gain.
			Assert.Equal(GSServer.Instance.TrophiesGainedOnWin, tournaments.CurrentTournament.Trophies);
			long coins = root.Player.Coins;
			LeaveThroughEndScreen<TournamentVictoryScreenPresenter>(view, screen =>
			{
				// the player picks the coins of the rewards offered
				var coinCard = Array.Find(UnityEngine.Object.FindObjectsOfType<VictoryScreenCardPresenter>(), card => card.Reward is CoinReward);
				coinCard.OnPointerClick(null);
				// The coins rise as soon as the card is clicked, before the stop button is
				// pressed.
				Assert.Equal(coins + ((CoinReward)coinCard.Reward).Amount, root.Player.Coins);
				screen.OnStopButtonClicked();
			});
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void GivingUpInThePauseAlertLosesTheBattleAndRetryingStartsItAgain()
		{
			TestGame.Start();
			var checkpoint = RootController.Instance.CampaignController.GetCheckpoint(0, 0);
			var view = BattleView.Load(CheckpointBattle(checkpoint, OpponentWithoutCards(30)));

			view.Presenter.GetComponentInChildren<PauseButton>().OnClicked();
			((BattlePauseAlert)IXBERO.AlertSystem.AlertController.Instance.GetAlert<BattlePauseAlert>()).OnGiveUpButtonClicked();

			// Giving up ends the battle at once, without the player's death.
			Assert.True(view.Checkpoint.IsEnded);
			Assert.False(view.Checkpoint.Player.IsDead);
			Assert.Equal(1, checkpoint.TimesLost);
			// retrying loads the battle again, the loss counted once
			LeaveThroughEndScreen<DefeatScreenPresenter>(view, screen => screen.OnRetryButtonClicked());
			Assert.Equal(1, checkpoint.TimesLost);
			Assert.Equal(1, RootController.Instance.Player.BattlesLost);
			// The reloaded scene data points at the same checkpoint.
			Assert.Equal(checkpoint, ((BattleSceneData)Loader.CurrentSceneData).Checkpoint);
			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void WelcomeTutorialBattleExplainsTheOpponentsTraitsAndGivesThePackAfterALoss()
		{
			TestGame.Start();
			var root = RootController.Instance;
			Assert.True(root.TutorialController.ShouldStartBattleTutorial());
			// as First loads it
			WelcomeTutorialLoader.LoadScene("BattleView", null);
			EngineHost.Frame(0.1f);
			var view = BattleView.Create();
			var tutorial = MonoBehaviourSingleton<TutorialPresenter>.Instance;
			var text = tutorial.transform.Find("textBox").gameObject;
			// Each step waits for the tutorial's text box to show, then clicks the screen once.
			Action click = () =>
			{
				BattleView.RunUntil(() => text.activeSelf);
				tutorial.OnScreenClicked();
			};

			// the opponent's fast attacker, at the card and then in the trait's alert; how to counter it
			click();
			// Exactly one opponent card is on the table, and its first trait is fast attacker.
			Assert.Equal(CardProperties.Trait.FastAttacker, Assert.Single(view.Tutorial.Opponent.Table, card => card != null).Properties.Traits[0]);
			var traitAlert = AlertController.Instance.GetAlert<TraitExplanationAlert>();
			BattleView.RunUntil(() => traitAlert.gameObject.activeSelf);
			traitAlert.Hide();
			click();
			// The battle stays paused until the player drags a card.
			Assert.True(view.Tutorial.IsPaused);
			view.DragCard(0, 1);
			Assert.NotNull(view.Tutorial.Player.Table[1]);
			// then the drain card, the energy, and the ambush card
			click();
			click();
			click();
			Assert.Contains(view.Tutorial.Opponent.Table, card => card != null && card.OriginalCard.HasTrait(CardProperties.Trait.Drain));
			Assert.Contains(view.Tutorial.Opponent.Table, card => card != null && card.OriginalCard.HasTrait(CardProperties.Trait.Ambush));
			Assert.False(view.Tutorial.IsPaused);

			// the AI plays on and beats the player, who takes the pack and goes on
			BattleView.RunUntil(() => view.Tutorial.IsEnded);
			var lostAlert = (GenericAlert)AlertController.Instance.GetAlert<GenericAlert>();
			BattleView.RunUntil(() => lostAlert.gameObject.activeSelf);
			string continueTitle = IXBERO.Localization.Localization.Key("continue_message_simple");
			// The lost alert's continue button is told apart from the others by its label, the
			// localized continue_message_simple text.
			Array.Find(lostAlert.GetComponentsInChildren<UnityEngine.UI.Button>(), button =>
				button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == continueTitle).onClick.Invoke();
			Assert.True(root.TutorialController.HasFinishedTutorial("BattleTutorial_03"));
			Assert.Equal(CardPackType.Tutorial1, root.CardPackController.GetOccupiedSlots()[0].Type);
			LeaveThroughEndScreen<DefeatScreenPresenter>(view, screen => screen.OnContinueButtonClicked());
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void PauseStopsTheBattleClockAndTheWakeLockUntilResumed()
		{
			TestGame.Start();
			var view = BattleView.Load(CheckpointBattle(RootController.Instance.CampaignController.GetCheckpoint(0, 0), OpponentWithoutCards(30)));
			var alert = (BattlePauseAlert)IXBERO.AlertSystem.AlertController.Instance.GetAlert<BattlePauseAlert>();
			// The wake lock keeps the screen awake while the battle runs.
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			view.Presenter.GetComponentInChildren<PauseButton>().OnClicked();
			float time = view.Checkpoint.CurrentTime;
			BattleView.Run(2);
			// Two seconds of frames while paused leave the battle clock where it was.
			Assert.Equal(time, view.Checkpoint.CurrentTime);
			Assert.True(alert.gameObject.activeSelf);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);

			alert.OnResumeButtonClicked();
			BattleView.Run(1);
			// Once resumed, one second of frames moves the clock by one, compared to three decimal
			// places.
			Assert.Equal(time + 1, view.Checkpoint.CurrentTime, 3);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			// An application pause also pauses the battle and shows the pause alert.
			EngineHost.ApplicationPause(true);
			Assert.True(view.Checkpoint.IsPaused);
			Assert.True(alert.gameObject.activeSelf);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void TappingACardShowsItsInfoWhileTheBattleWaits()
		{
			TestGame.Start();
			var view = BattleView.Load(CheckpointBattle(RootController.Instance.CampaignController.GetCheckpoint(0, 0), OpponentWithoutCards(30)));
			var card = view.Checkpoint.Player.Hand[0];
			var alert = AlertController.Instance.GetAlert<CardInfoAlert>();

			// Tapping the hand card's presenter, with no pointer data, pauses the battle and opens
			// the card info alert titled with the card's localized name.
			view.Presenter.GetHandCardPresenter(card).OnPointerClick(null);
			Assert.True(view.Checkpoint.IsPaused);
			Assert.Equal(CalrofenLocalizations.GetCardName(card.Properties), alert.transform.Find("title").GetComponent<TMPro.TextMeshProUGUI>().text);

			alert.Hide();
			// Hiding the alert resumes the battle.
			Assert.False(view.Checkpoint.IsPaused);
			Assert.Empty(_exceptions.Messages);
		}

		[Fact]
		public void SpeedButtonHalvesTheBattleTime()
		{
			TestGame.Start();
			var view = BattleView.Load(CheckpointBattle(RootController.Instance.CampaignController.GetCheckpoint(0, 0), OpponentWithoutCards(30)));
			float time = view.Checkpoint.CurrentTime;

			view.Presenter.GetComponentInChildren<SpeedButton>().OnClicked();
			BattleView.Run(2);

			// With the speed button on, 20 frames of 0.1 s move the battle clock by 1, where
			// unpaused play moves it by 2.
			Assert.Equal(time + 1, view.Checkpoint.CurrentTime, 3);
			Assert.Empty(_exceptions.Messages);
		}
	}
}
