/*
 * Drives the game's online features end to end: each test starts the game, registers the alert
 * prefabs a scene would hold, calls the screens' click handlers directly and advances frames so
 * the replies from GSServer and WebServiceServer arrive, then checks both the client state and
 * what those servers recorded. Devices are switched with NewDevice, or with Resume on a saved data
 * folder, so one test can play several accounts or return to an earlier device. Login, Register
 * and LoginAndContinue fill the account alerts' fields by child name, call their handlers in the
 * order a player would, and wait three frames for the answer.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks;
using GameSparks.Core;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.UI;
using MELROREN.Webservice;
using MelrorenWebService;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	// The online jobs, each from the start through its screen's handlers, against the stand-in servers.
	[Collection("Engine")]
	public class OnlineTests
	{
		public OnlineTests()
		{
			// Runs before every test, so the players, feed entries and properties left by one test
			// do not carry into the next.
			OnlineGame.NewServers();
		}

		static GameSparksAuthenticator Authenticator
		{
			get { return RootController.Instance.GameSparksControllerForever.Authenticator; }
		}

		static void AccountAlerts()
		{
			// Registers the generic alert and the five account alerts; the tests call it again
			// after each Start or Restart, before any account alert is used.
			OnlineGame.Alerts(MainView.GenericAlertPrefab(new SceneObjects()), OnlineGame.Prefab<ALDEFENLoginAlert>(), OnlineGame.Prefab<ALDEFENRegisterAlert>(),
				OnlineGame.Prefab<ALDEFENJoinAlert>(), OnlineGame.Prefab<ALDEFENLogoutAlert>(), OnlineGame.Prefab<ALDEFENLoggedInAlert>());
		}

		static void Type(Alert alert, string name, string text)
		{
			// Finds the input by its child name under the alert and sets its text directly; the
			// callers then run the alert's change handler themselves.
			alert.transform.Find(name).GetComponent<InputField>().text = text;
		}

		static string GenericAlertMessage()
		{
			var alert = OnlineGame.Alert<GenericAlert>();
			// Returns null while the generic alert is hidden, so Assert.Null on it means no
			// message was shown; otherwise it returns the text of the message child.
			return alert.Status != AlertStatus.Hidden ? alert.transform.Find("message").GetComponent<TextMeshProUGUI>().text : null;
		}

		// In the login alert, shown unless a screen has shown it.
		static void Login(string username, string password)
		{
			var login = OnlineGame.Alert<ALDEFENLoginAlert>();
			// A screen such as the community view's switch-user action may already have shown the
			// login alert; it is shown here only when still hidden, so the same instance is used.
			if (login.Status == AlertStatus.Hidden)
			{
				login = OnlineGame.Show<ALDEFENLoginAlert>();
			}
			Type(login, "usernameField", username);
			Type(login, "passwordField", password);
			// The input handler runs before the click, as it would after typing, so the alert sees
			// both fields filled.
			login.OnInputChanged();
			login.OnLoginClicked();
			// Three frames give the request time to be answered and any resulting alert time to
			// appear.
			OnlineGame.Frames(3);
		}

		static void Register(string username, string password)
		{
			var register = OnlineGame.Show<ALDEFENRegisterAlert>();
			Type(register, "usernameField", username);
			Type(register, "passwordField", password);
			// The terms-of-service toggle is switched on before the input handler reads the form.
			register.transform.Find("toggleTermsOfService").GetComponent<Toggle>().isOn = true;
			register.OnInputChanged();
			register.OnRegisterClicked();
			OnlineGame.Frames(3);
		}

		static void LoginAndContinue(string username, string password)
		{
			Login(username, password);
			// A successful login ends on the logged-in alert; its continue handler and the restart
			// after it load the account's save, which the coin checks in the sync tests rely on.
			OnlineGame.Alert<ALDEFENLoggedInAlert>().OnContinueClicked();
			OnlineGame.Restart();
		}

		static Player Player
		{
			get { return RootController.Instance.Player; }
		}

		[Fact]
		public void PlayerRegistersLogsOutAndLogsInAgainButNotWithAWrongPassword()
		{
			OnlineGame.Start();
			AccountAlerts();
			// The cloud save routine's first sync after the platform is up (each minute, and at least 10 s apart in real time)
			// signs the device in.
			OnlineGame.Frames(75, 1f);

			// The device sign-in created the server's first player, and the client keeps that
			// player's id as its device user.
			Assert.Equal(GSServer.Instance.Players[0].UserId, Authenticator.DeviceUserId);
			Assert.Equal(UnityEngine.SystemInfo.deviceUniqueIdentifier, GSServer.Instance.Players[0].DeviceId);

			Register("alice", "secret1");

			Assert.True(Authenticator.IsLoggedIn);
			GSServer.Player alice = GSServer.Instance.Players.Find(p => p.UserName == "alice");
			Assert.Equal("alice", alice.DisplayName);
			Assert.Equal("1.4.12", alice.GameVersion);
			// Registration ends with the join alert shown; it is hidden and a frame passes before
			// the logout alert is opened.
			Assert.Equal(AlertStatus.Shown, OnlineGame.Alert<ALDEFENJoinAlert>().Status);
			OnlineGame.Alert<ALDEFENJoinAlert>().Hide();
			OnlineGame.Frames(1);

			// Logging out and restarting brings the game back signed out, which the next assertion
			// checks.
			OnlineGame.Show<ALDEFENLogoutAlert>().OnLogoutClicked();
			OnlineGame.Restart();
			AccountAlerts();

			Assert.False(Authenticator.IsLoggedIn);

			// A wrong password is refused; the generic alert carries the message and is hidden by
			// hand so it does not cover the next login.
			Login("alice", "wrong12");
			OnlineGame.Frames(1);

			Assert.Equal("Wrong user name or password.", GenericAlertMessage());
			Assert.False(Authenticator.IsLoggedIn);
			OnlineGame.Alert<GenericAlert>().Hide();

			LoginAndContinue("alice", "secret1");

			Assert.True(Authenticator.IsLoggedIn);
			Assert.Equal("alice", Authenticator.DisplayName);
		}

		// A new player registers and earns coins; the cloud save routine pushes their save once the coins change.
		static long StartRegisterAndPushCoins(string username)
		{
			OnlineGame.Start();
			AccountAlerts();
			Register(username, "secret1");
			Player.AddCoins(1000);
			// Twelve one-second frames pass the ten seconds the sync keeps between runs, so the
			// coin change is pushed; the returned count is the one the cloud save now holds.
			OnlineGame.Frames(12, 1f);
			return Player.Coins;
		}

		[Fact]
		public void PlayerSwitchesToAnotherAccountWhoseSaveIsPulledAndKeepsTheirOwnSave()
		{
			long noasCoins = StartRegisterAndPushCoins("noa");
			// On a second device a new account is registered and becomes the one signed in there.
			OnlineGame.NewDevice();
			OnlineGame.Start();
			AccountAlerts();
			Register("mia", "secret1");
			OnlineGame.Alert<ALDEFENJoinAlert>().Hide();
			OnlineGame.Frames(1);

			OnlineGame.Prefab<CommunityView>().OnSwitchUserClicked();
			OnlineGame.Frames(1);
			// Logging in again as the account already signed in on this device is answered with
			// the generic error.
			Login("mia", "secret1");
			Assert.Equal("Something went wrong. Please try again later.", GenericAlertMessage());
			OnlineGame.Alert<GenericAlert>().Hide();
			OnlineGame.Frames(1);

			// Logging into the first account pulls its save, so the coins match the pushed count,
			// while the second account's save stays on this device under its own name.
			LoginAndContinue("noa", "secret1");

			Assert.Equal("noa", Authenticator.CurrentUsername);
			Assert.Equal(noasCoins, Player.Coins);
			Assert.True(RootController.Instance.HasSaveGameFor("mia"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SaveIsPushedAndPulledOnASecondDeviceAndTheConflictAlertKeepsTheSaveChosen(bool keepRemote)
		{
			long coinsOnA = StartRegisterAndPushCoins("bob");
			// SaveAll writes device A's game into its data folder, which is kept so the test can
			// Resume there later.
			RootController.Instance.SaveAll();
			string deviceA = OnlineGame.DataFolder;

			// Started again on A, whose own push is the cloud's latest: no conflict.
			OnlineGame.Resume(deviceA);
			OnlineGame.Start();
			AccountAlerts();
			// Unpausing starts a sync and twelve one-second frames let it finish; since A's own
			// push is the cloud's latest, no alert appears.
			EngineHost.ApplicationPause(false);
			OnlineGame.Frames(12, 1f);
			Assert.Null(GenericAlertMessage());

			// Device B: logging in pulls the save and restarts the game with it; then B plays on and pushes.
			OnlineGame.NewDevice();
			OnlineGame.Start();
			AccountAlerts();
			LoginAndContinue("bob", "secret1");

			Assert.Equal(coinsOnA, Player.Coins);
			// B adds 50 coins and pushes, making the cloud save newer than A's.
			Player.AddCoins(50);
			OnlineGame.Frames(12, 1f);

			// Back on A, whose save is behind the cloud's: the player keeps the remote save (yes) or this one (no).
			OnlineGame.Resume(deviceA);
			OnlineGame.Start();
			AccountAlerts();
			// A still starts with its local coin count, before the sync has run.
			Assert.Equal(coinsOnA, Player.Coins);
			EngineHost.ApplicationPause(false);
			OnlineGame.Frames(12, 1f);

			Assert.StartsWith("There is a saved game from", GenericAlertMessage());
			// Button 0 keeps the remote save and button 1 the local one, as the theory's parameter
			// picks.
			MainView.ClickGenericAlertButton(AlertController.Instance, keepRemote ? 0 : 1);
			OnlineGame.Frames(2);

			if (keepRemote)
			{
				// The remote save is loaded only by a restart; after it, the 50 coins earned on B
				// are present.
				OnlineGame.Restart();
				Assert.Equal(coinsOnA + 50, Player.Coins);
			}
			else
			{
				Assert.Equal(coinsOnA, Player.Coins);
				// Keeping the local save pushes it, so the cloud save's device id metadata now
				// names this device.
				Assert.Equal(SystemInfo.deviceUniqueIdentifier, GSServer.Instance.Players.Find(p => p.UserName == "bob").CloudSaves["Game"].MetaData["CloudSaveDeviceID"]);
			}
		}

		static GameSparksControllerGame GameController
		{
			get { return RootController.Instance.GameSparksControllerGame; }
		}

		static CheckpointProperties Checkpoint(int territory, int checkpoint)
		{
			return RootController.Instance.CampaignController.Territories[territory].Checkpoints[checkpoint].Properties;
		}

		[Fact]
		public void VictoryPointsFromTheServerAreLaidOverTheBalanceFileOnceThePlayerIsSignedIn()
		{
			// Two list entries; the asserts below match territory 0 to the first entry and
			// territory 1 to the second.
			GSServer.Instance.Properties["BattlegroundScoreSettings"] = new Dictionary<string, object> { { "List", new List<object>
			{
				new Dictionary<string, object> { { "PointsArena", 15L }, { "PointsBoss", 45L }, { "Arenas", 3L } },
				new Dictionary<string, object> { { "PointsArena", 25L }, { "PointsBoss", 75L }, { "Arenas", 3L } },
			} } };
			OnlineGame.Start();
			AccountAlerts();

			// Before sign-in the balance file's 30 still applies.
			Assert.Equal(30, Checkpoint(1, 2).VictoryPoints);

			Register("carol", "secret1");

			// 15 is the first entry's PointsArena and 75 the second entry's PointsBoss, laid over
			// the file once the account is signed in.
			Assert.Equal(15, Checkpoint(0, 0).VictoryPoints);
			Assert.Equal(75, Checkpoint(1, 2).VictoryPoints);
		}

		[Fact]
		public void BattlesWonWhileLoggedOutAreKeptAndSentOnRegisteringAndALostBattleIsReported()
		{
			OnlineGame.Start();
			// Both wins are sent while no account is signed in; SaveAll keeps them in the save
			// that Resume starts from again.
			GameController.SendCampaignBattleWonEvent(1, 1, Player.ActiveBattleDeck);
			GameController.SendCampaignBattleWonEvent(1, 3, Player.ActiveBattleDeck);
			RootController.Instance.SaveAll();
			OnlineGame.Resume(OnlineGame.DataFolder);
			OnlineGame.Start();
			AccountAlerts();

			Register("dave", "secret1");

			GSServer.Player dave = GSServer.Instance.Players.Find(p => p.UserName == "dave");
			// 40 is the sum of the two wins' points: 10 for territory 1 checkpoint 1, as the
			// leaderboard test also shows, and 30 for checkpoint 3.
			Assert.Equal(10 + 30, dave.Score);
			// The feed holds a boss battle win under the new account's id.
			Assert.Contains(GSServer.Instance.Feed, entry => (string) entry["Type"] == "BossBattleWon" && (string) entry["UserId"] == dave.UserId);

			// Deck power is zeroed first, so the next assertion shows that reporting the loss
			// recomputed it as the sum of the deck's card levels.
			Player.UpdateDeckPower(0);
			GameController.SendCampaignBattleLostEvent(1, 2, Player.ActiveBattleDeck);
			OnlineGame.Frames(1);

			Assert.Equal(Player.ActiveBattleDeck.Sum(card => card.Level), Player.ActiveDeckPower);
			// The loss adds no score.
			Assert.Equal(10 + 30, dave.Score);
		}

		[Fact]
		public void LeaderboardListsThePlayersWithTheirPoints()
		{
			OnlineGame.Start();
			AccountAlerts();
			Register("erin", "secret1");
			// Territory 2 checkpoint 3 is worth 60 points here and territory 1 checkpoint 1 is
			// worth 10.
			GameController.SendCampaignBattleWonEvent(2, 3, Player.ActiveBattleDeck);
			OnlineGame.Frames(1);
			// The second account plays on a new device, which stays the current one for the
			// leaderboard call.
			OnlineGame.NewDevice();
			OnlineGame.Start();
			AccountAlerts();
			Register("frank", "secret1");
			GameController.SendCampaignBattleWonEvent(1, 1, Player.ActiveBattleDeck);
			OnlineGame.Frames(1);

			LeaderboardsController.LeaderboardResult result = null;
			// The callback fills result after a frame; with a limit of 10, both players are
			// listed.
			RootController.Instance.GameSparksControllerForever.LeaderboardsController.GetLeaderboardData(10, callback: r => result = r);
			OnlineGame.Frames(1);

			Assert.True(result.Success);
			Assert.Equal(new[] { "erin", "frank" }, result.Leaderboard.Entries.Select(entry => entry.DisplayName));
			// Entries are ordered by points, highest first: 60 ranks 1 and 10 ranks 2.
			Assert.Equal(new long[] { 60, 10 }, result.Leaderboard.Entries.Select(entry => entry.Primary));
			Assert.Equal(new long[] { 1, 2 }, result.Leaderboard.Entries.Select(entry => entry.Rank));
			// The second entry is this device's player, so its deck size matches the active deck.
			Assert.Equal(Player.ActiveBattleDeck.Count, result.Leaderboard.Entries[1].Deck.Count);
		}

		static void FeedScene()
		{
			// The card request alert gets its private cardPrefab field set to a presenter built
			// under the inactive prefab root, so only its instances run.
			var requestAlert = OnlineGame.Prefab<CardRequestAlert>((objects, alert) =>
				EngineHost.SetField(alert, "cardPrefab", objects.Add<RequestCardPresenter>("cardPrefab", objects.PrefabRoot)));
			// The scroll rect's content is pointed at the cards parent, where the listed cards are
			// placed.
			requestAlert.transform.Find("scrollRect").GetComponent<ScrollRect>().content = (RectTransform) requestAlert.transform.Find("cardsParent");
			OnlineGame.Alerts(MainView.GenericAlertPrefab(new SceneObjects()), OnlineGame.Prefab<ALDEFENRegisterAlert>(), OnlineGame.Prefab<ALDEFENJoinAlert>(),
				OnlineGame.Prefab<ALDEFENAddFriendAlert>(), requestAlert, OnlineGame.Prefab<CardRequestFulfilledAlert>());
			OnlineGame.Prefab<GlobalUIColors>().gameObject.SetActive(true);
		}

		static ClanView ShowClanView()
		{
			var clan = OnlineGame.Prefab<ClanView>();
			// ShowContent starts loading the clan feed; four frames let it arrive and its cells be
			// built.
			clan.ShowContent(true);
			OnlineGame.Frames(4);
			return clan;
		}

		static string Text(Component view, string name)
		{
			return view.transform.Find(name).GetComponent<TextMeshProUGUI>().text;
		}

		[Fact]
		public void FriendSeesAPlayersUnlocksAndUpgradesAndDonatesToTheirCardRequestWhoseCardIsThenClaimed()
		{
			// Gina registers and shows her invite code; she unlocks an epic card, upgrades another and requests a third from the
			// clan view.
			OnlineGame.Start();
			FeedScene();
			Register("gina", "secret1");
			var community = OnlineGame.Prefab<CommunityView>();
			community.ShowContent(true);
			OnlineGame.Frames(1);
			// The invite code is read from the view's text by removing its label.
			string inviteCode = Text(community, "inviteCodeText").Replace("Your invite code: ", "");
			Player.AddCard("berserker", CardFoundSource.Shop);
			Player.AddCard("warrior", CardFoundSource.Shop, 4);
			// One LevelUp raises the warrior to level 2, which the upgrade entry below reports.
			Player.GetCardByName("warrior").LevelUp();
			ShowClanView().OnRequestClicked();
			OnlineGame.Frames(1);
			var requestAlert = OnlineGame.Alert<CardRequestAlert>();
			// The request alert lists cards as RequestCardPresenter children; the shaman is picked
			// before OK sends the request.
			requestAlert.GetComponentsInChildren<RequestCardPresenter>().First(card => card.Card.Name == "shaman").OnCardClicked();
			requestAlert.OnOkClicked();
			OnlineGame.Frames(1);
			// The shaman's progress before the donation, compared after the claim.
			long shamanBefore = Player.GetCardByName("shaman").Progress;
			RootController.Instance.SaveAll();
			string ginasDevice = OnlineGame.DataFolder;

			// Hank adds her as a friend with her code, sees her entries and donates a shaman from the request's cell.
			OnlineGame.NewDevice();
			OnlineGame.Start();
			FeedScene();
			Register("hank", "secret1");
			// The donor gets a shaman of their own to give.
			Player.AddCard("shaman", CardFoundSource.Shop);
			OnlineGame.Prefab<CommunityView>().OnAddFriendClicked();
			OnlineGame.Frames(1);
			var addFriend = OnlineGame.Alert<ALDEFENAddFriendAlert>();
			Assert.NotEqual(AlertStatus.Hidden, addFriend.Status);
			Type(addFriend, "friendCode", inviteCode);
			// The friend code handler runs before the add button, as after typing.
			addFriend.OnFriendCodeChanged();
			addFriend.OnAddButtonClicked();
			OnlineGame.Frames(1);

			Assert.Equal("gina is now your friend.", GenericAlertMessage());

			// The feed cells are built under the clan view's feed adapter scroller.
			Transform feed = ShowClanView().transform.Find("feedAdapter/enhancedScroller");
			var unlockCell = feed.GetComponentInChildren<FeedCardUnlockCellView>();
			var requestCell = feed.GetComponentInChildren<CardRequestCellView>();
			var upgradeCell = feed.GetComponentInChildren<FeedCardUpgradeCellView>();
			Assert.Equal("gina has found a new card:", Text(unlockCell, "unlockText"));
			Assert.Contains("\"Berserker\"", Text(unlockCell, "cardName"));
			Assert.Equal("gina has raised a card to level 2:", Text(upgradeCell, "upgradeText"));
			Assert.Contains("\"Warrior\"", Text(upgradeCell, "cardName"));
			Assert.Equal("gina asks for a card", Text(requestCell, "title"));
			Assert.Contains("\"Shaman\"", Text(requestCell, "cardName"));
			Assert.True(requestCell.transform.Find("donateButton").GetComponent<Button>().interactable);
			long coins = Player.Coins;
			requestCell.OnDonateClicked();
			OnlineGame.Frames(1);

			// The donor is paid the request reward for the epic rarity, the rarity this assertion
			// takes for the shaman.
			Assert.Equal(coins + new CardRequestProperties().RewardForRarity(CardProperties.CardRarity.Epic), Player.Coins);

			// Back on Gina's device, her clan view claims the donated card and shows it.
			OnlineGame.Resume(ginasDevice);
			OnlineGame.Start();
			FeedScene();
			ShowClanView();

			// Claiming adds one to the shaman's progress and shows the fulfilled alert, and the
			// server no longer holds the request as open.
			Assert.Equal(shamanBefore + 1, Player.GetCardByName("shaman").Progress);
			Assert.NotEqual(AlertStatus.Hidden, OnlineGame.Alert<CardRequestFulfilledAlert>().Status);
			Assert.Empty(GSServer.Instance.Feed.FindAll(entry => (string) entry["Type"] == "CardRequest"
				&& (string) ((Dictionary<string, object>) entry["EntryData"])["RequestStatus"] == "Open"));
		}

		static void TournamentAlerts()
		{
			OnlineGame.Alerts(MainView.GenericAlertPrefab(new SceneObjects()), OnlineGame.Prefab<ALDEFENRegisterAlert>(), OnlineGame.Prefab<ALDEFENJoinAlert>(),
				OnlineGame.Prefab<JoinTournamentAlert>(), OnlineGame.Prefab<BuyMoreCoinsAlert>(), OnlineGame.Prefab<TournamentRewardsAlert>());
		}

		// The scene's navigation, showing the tournament tab.
		static TournamentViewController ShowTournamentView()
		{
			var view = OnlineGame.Prefab<TournamentViewController>();
			view.transform.Find("disabledRoot").gameObject.SetActive(false);
			// The navigation controller gets a CanvasGroup, this view as its only view and the
			// tournament tab as its initial view, set through its private fields.
			var navigation = OnlineGame.Prefab<NavigationController>((objects, nav) =>
			{
				nav.gameObject.AddComponent<CanvasGroup>();
				EngineHost.SetField(nav, "views", new List<ViewController> { view });
				EngineHost.SetField(nav, "initialView", ViewController.ViewType.Tournament);
			});
			// The view is parented under the navigation before both are activated; ten frames let
			// the tournament state load.
			view.transform.SetParent(navigation.transform, false);
			view.gameObject.SetActive(true);
			navigation.gameObject.SetActive(true);
			OnlineGame.Frames(10);
			return view;
		}

		static bool Active(Component view, string name)
		{
			// activeSelf reads the object's own flag, regardless of whether its parents are
			// active.
			return view.transform.Find(name).gameObject.activeSelf;
		}

		[Fact]
		public void PlayerEntersTheTournamentWinsAMatchAndIsGivenTheLeagueAndTournamentRewards()
		{
			GSServer.Instance.TrophiesGainedOnWin = 100;
			// 36.5 hours is shown below as "Ends in 1 day 12 hours": the half hour is not
			// displayed.
			GSServer.Instance.TournamentDuration = System.TimeSpan.FromHours(36.5);
			OnlineGame.Start();
			Player.AddLevel();
			Player.AddLevel();
			TournamentAlerts();
			Register("ivan", "secret1");
			TournamentViewController view = ShowTournamentView();
			long coins = Player.Coins;

			Assert.True(Active(view, "enterButton"));
			view.OnEnterClicked();
			OnlineGame.Frames(1);
			OnlineGame.Alert<JoinTournamentAlert>().OnActionButtonClicked();
			OnlineGame.Frames(3);

			// Entering costs the server's entry cost in coins, and the view switches to its battle
			// button.
			Assert.Equal(coins - GSServer.Instance.TournamentEntryCostCoins, Player.Coins);
			Assert.True(Active(view, "battleButton"));
			Assert.Equal("League 3", Text(view, "leagues/leagueText"));
			Assert.Equal("Ends in 1 day 12 hours", Text(view, "timeLeft"));

			// The battle: the match's opponent from the server, worn down and its AI off, loses to the first card played.
			view.OnBattleClicked();
			EngineHost.Frame(0.1f);
			// One frame after the battle click, the BattleView scene is active.
			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			var battle = BattleView.Create();
			BattleView.RunUntil(() => battle.Tournament.IsStarted);
			// With the opponent's AI off and its health at 1, the first card played ends the
			// match.
			battle.Tournament.AiController.SetEnabled(false);
			battle.Tournament.Opponent.CurrentHealth = 1;
			Assert.True(battle.Tournament.PlayerPlaysCard(0, 1));
			BattleView.RunUntil(() => battle.Tournament.IsEnded);
			OnlineGame.Frames(2);

			Assert.Equal(100, GSServer.Instance.Players.Find(p => p.UserName == "ivan").Trophies);

			// Back on the tab, the league left behind gives its rewards; when the tournament ends, its rewards are claimed.
			coins = Player.Coins;
			long diamonds = Player.Diamonds;
			TournamentAlerts();
			view = ShowTournamentView();
			// Waits until the rewards controller has recorded league 1 as awarded; that award pays
			// 50 coins.
			BattleView.RunUntil(() => GameController.TournamentController.RewardsController.HighestAwardedLeague == 1, 10);

			Assert.Equal(coins + 50, Player.Coins);
			OnlineGame.Frames(15);

			// With the end a second in the past, the retry finds the tournament over and claims
			// its rewards: 100 more coins and 5 diamonds, leaving nothing pending on the server.
			GSServer.Instance.TournamentEndUtc = System.DateTime.UtcNow.AddSeconds(-1);
			view.OnRetryButtonClicked();
			OnlineGame.Frames(6);

			Assert.NotEqual(AlertStatus.Hidden, OnlineGame.Alert<TournamentRewardsAlert>().Status);
			Assert.Equal(coins + 50 + 100, Player.Coins);
			Assert.Equal(diamonds + 5, Player.Diamonds);
			Assert.Empty(GSServer.Instance.Players.Find(p => p.UserName == "ivan").PendingRewards);
		}

		[Fact]
		public void MatchCardRewardsEndWhenTheLowerRaritiesHaveNoChance()
		{
			OnlineGame.Start();
			var legendaryOnly = new Dictionary<string, object>
			{
				{ "MinimumCoinReward", 10L }, { "MaximumCoinReward", 30L },
				{ "Chances", new Dictionary<string, object> { { "Legendary", 100L } } },
			};

			// Only Legendary has a chance, so of the three cards asked for, only the legendary
			// dragon is returned.
			List<CardProperties> cards = new BattleRewardProperties(new GSData(legendaryOnly)).GetRandomCardRewards(3);

			Assert.Equal(new[] { "dragon" }, cards.Select(card => card.BaseKey));
		}

		[Fact]
		public void PlayerSubscribesToTheNewsletterFromTheCommunityTab()
		{
			OnlineGame.Start();
			OnlineGame.Alerts(MainView.GenericAlertPrefab(new SceneObjects()), OnlineGame.Prefab<ALDEFENNewsletterRegisterAlert>());
			OnlineGame.Prefab<CommunityView>().OpenNewsletterSubscription();
			OnlineGame.Frames(1);
			var newsletter = OnlineGame.Alert<ALDEFENNewsletterRegisterAlert>();
			Type(newsletter, "username", "Jane");
			Type(newsletter, "email", "jane@example.com");

			newsletter.OnSendClicked();
			OnlineGame.Frames(2);

			Assert.Equal("Thank you!", GenericAlertMessage());
			// The server holds exactly one subscription, recorded as a name and email pair.
			Assert.Equal(new KeyValuePair<string, string>("Jane", "jane@example.com"), WebServiceServer.Instance.NewsletterSubscriptions.Single());
		}

		[Fact]
		public void PlayersSentToTheWebServiceComeBackAsOpponentsWithTheUserProps()
		{
			OnlineGame.Start();
			// Sending the game stats records this device's player with the web service under its
			// user key, which is kept as the expected opponent name.
			MELROREN.PlayerDataServerCallHandler.SendGameStats();
			OnlineGame.Frames(2);
			string firstPlayer = WebClient.Instance.UserKey;
			List<string> firstDeck = Player.ActiveBattleDeck.ToCardNames();
			OnlineGame.NewDevice();
			OnlineGame.Start();
			// User props set on the server for the second device's key come back with that
			// device's stats call.
			WebServiceServer.Instance.UserProps[WebClient.Instance.UserKey] = new Dictionary<string, string> { { "adjust_tokens", "a1,b2" } };

			MELROREN.PlayerDataServerCallHandler.SendGameStats();
			OnlineGame.Frames(2);

			// The first device's player is drawn as the opponent with the same cards, compared in
			// any order; the tokens from the props leave the rate-game controller with tokens to
			// consume.
			OnlinePlayer opponent = RootController.Instance.MultiplayerOpponentsController.BattleRandomPlayer();
			Assert.Equal(firstPlayer, opponent.Name);
			Assert.Equal(firstDeck.OrderBy(name => name), opponent.BattlePlayer.Stack.Select(card => card.Name).OrderBy(name => name));
			Assert.True(RootController.Instance.RateGameController.HasTokensToConsume());
		}

		[Fact]
		public void ErrorsLoggedByTheGameAreReportedToTheWebService()
		{
			OnlineGame.Start();

			Debug.LogError("the card pack has no cards");
			OnlineGame.Frames(1);

			// The logged error arrives as a crash report carrying the log text, with crashing set
			// to False.
			Assert.Contains(WebServiceServer.Instance.CrashReports, report => report["log"] == "the card pack has no cards" && report["crashing"] == "False");
		}

		[Fact]
		public void FacebookIsToldOfEachStartAndResumeOfTheApp()
		{
			int activations = Facebook.Unity.FB.AppActivations;
			OnlineGame.Start();
			EngineHost.ApplicationPause(true);
			EngineHost.ApplicationPause(false);

			// Two activations: one at start and one on resuming from the pause.
			Assert.Equal(activations + 2, Facebook.Unity.FB.AppActivations);
		}

		[Fact]
		public void ServerRefusalsAndALostConnectionAreShownAsTheAlertsShowThem()
		{
			OnlineGame.Start();
			OnlineGame.Alerts(MainView.GenericAlertPrefab(new SceneObjects()), OnlineGame.Prefab<ALDEFENLoginAlert>(), OnlineGame.Prefab<ALDEFENRegisterAlert>(),
				OnlineGame.Prefab<ALDEFENJoinAlert>(), OnlineGame.Prefab<ALDEFENAddFriendAlert>());
			Register("kim", "secret1");
			OnlineGame.Alert<ALDEFENJoinAlert>().Hide();
			OnlineGame.Frames(1);

			// Registering the taken name again is refused with its own message.
			Register("kim", "secret2");
			Assert.Equal("This name is taken. Please choose another one.", GenericAlertMessage());
			OnlineGame.Alert<GenericAlert>().Hide();
			OnlineGame.Alert<ALDEFENRegisterAlert>().Hide();
			OnlineGame.Frames(1);

			string ownCode = null;
			RootController.Instance.GameSparksControllerForever.FriendsController.GetInviteCode(result => ownCode = result.InviteCode);
			OnlineGame.Frames(1);
			// An unknown code and the player's own code both get the same refusal.
			foreach (string code in new[] { "NOBODY", ownCode })
			{
				var addFriend = OnlineGame.Show<ALDEFENAddFriendAlert>();
				Type(addFriend, "friendCode", code);
				addFriend.OnAddButtonClicked();
				OnlineGame.Frames(1);
				Assert.Equal("There is no player with this invite code.", GenericAlertMessage());
				OnlineGame.Alert<GenericAlert>().Hide();
				addFriend.Hide();
				OnlineGame.Frames(1);
			}

			LeaderboardsController.LeaderboardResult leaderboard = null;
			// Asking for entries around the player, who has no score yet, returns the no-entry
			// error.
			RootController.Instance.GameSparksControllerForever.LeaderboardsController.GetLeaderboardData(10, aroundMe: true, callback: r => leaderboard = r);
			OnlineGame.Frames(1);
			Assert.Equal(GSError.NoLeaderboardEntry, leaderboard.Error);

			// With the server offline, the login gets the generic error.
			GSServer.Instance.Online = false;
			Login("kim", "secret1");
			Assert.Equal("Something went wrong. Please try again later.", GenericAlertMessage());
		}

		[Fact]
		public void JoiningWithTooFewCoinsOffersTheShopInstead()
		{
			OnlineGame.Start();
			Player.AddLevel();
			Player.AddLevel();
			// Leaves exactly 40 coins.
			Player.SpendCoins((int) Player.Coins - 40);
			TournamentAlerts();
			Register("lou", "secret1");
			TournamentViewController view = ShowTournamentView();

			view.OnEnterClicked();
			OnlineGame.Frames(1);
			var join = OnlineGame.Alert<JoinTournamentAlert>();
			join.OnActionButtonClicked();
			OnlineGame.Frames(1);

			var buyCoins = OnlineGame.Alert<BuyMoreCoinsAlert>();
			Assert.NotEqual(AlertStatus.Hidden, buyCoins.Status);
			// Holding 40 coins, the alert shows 60 still needed to enter.
			Assert.Equal("60", Text(buyCoins, "coinsNeeded"));
			buyCoins.OnGotoShopClicked();
			OnlineGame.Frames(2);

			// Going to the shop hides the join alert; the player is not entered and keeps the 40
			// coins.
			Assert.Equal(AlertStatus.Hidden, join.Status);
			Assert.False(GSServer.Instance.Players.Find(p => p.UserName == "lou").Entered);
			Assert.Equal(40, Player.Coins);
		}
	}
}
