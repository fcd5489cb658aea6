using GameSparks;
using GameSparks.Core;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.UI;
using TMPro;
using UnityEngine;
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
			OnlineGame.NewServers();
		}

		static GameSparksAuthenticator Authenticator
		{
			get { return RootController.Instance.GameSparksControllerForever.Authenticator; }
		}

		static void AccountAlerts()
		{
			OnlineGame.Alerts(AlertTests.GenericAlertPrefab(), OnlineGame.Prefab<ALDEFENLoginAlert>(), OnlineGame.Prefab<ALDEFENRegisterAlert>(),
				OnlineGame.Prefab<ALDEFENJoinAlert>(), OnlineGame.Prefab<ALDEFENLogoutAlert>(), OnlineGame.Prefab<ALDEFENLoggedInAlert>());
		}

		static void Field<T>(Alert alert, string name, string text)
		{
			alert.transform.Find(name).GetComponent<InputField>().text = text;
		}

		static string GenericAlertMessage()
		{
			var alert = OnlineGame.Alert<GenericAlert>();
			return alert.Status != AlertStatus.Hidden ? alert.transform.Find("Message").GetComponent<TextMeshProUGUI>().text : null;
		}

		static void Login(string username, string password)
		{
			var login = OnlineGame.Show<ALDEFENLoginAlert>();
			Field<InputField>(login, "usernameField", username);
			Field<InputField>(login, "passwordField", password);
			login.OnInputChanged();
			login.OnLoginClicked();
		}

		static void Register(string username, string password)
		{
			var register = OnlineGame.Show<ALDEFENRegisterAlert>();
			Field<InputField>(register, "usernameField", username);
			Field<InputField>(register, "passwordField", password);
			register.transform.Find("toggleTermsOfService").GetComponent<Toggle>().isOn = true;
			register.OnInputChanged();
			register.OnRegisterClicked();
			OnlineGame.Frames(1);
		}

		static void LoginAndContinue(string username, string password)
		{
			Login(username, password);
			OnlineGame.Alert<ALDEFENLoggedInAlert>().OnContinueClicked();
			OnlineGame.Frames(1);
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

			Assert.Equal(GSServer.Instance.Players[0].UserId, Authenticator.DeviceUserId);
			Assert.Equal(UnityEngine.SystemInfo.deviceUniqueIdentifier, GSServer.Instance.Players[0].DeviceId);

			Register("alice", "secret1");

			Assert.True(Authenticator.IsLoggedIn);
			GSServer.Player alice = GSServer.Instance.Players.Find(p => p.UserName == "alice");
			Assert.Equal("alice", alice.DisplayName);
			Assert.Equal("1.4.12", alice.GameVersion);
			Assert.Equal(AlertStatus.Shown, OnlineGame.Alert<ALDEFENJoinAlert>().Status);
			OnlineGame.Alert<ALDEFENJoinAlert>().Hide();
			OnlineGame.Frames(1);

			OnlineGame.Show<ALDEFENLogoutAlert>().OnLogoutClicked();
			OnlineGame.Frames(2);
			OnlineGame.Restart();
			AccountAlerts();

			Assert.False(Authenticator.IsLoggedIn);

			Login("alice", "wrong12");
			OnlineGame.Frames(1);

			Assert.Equal("ALDEFEN_INVALID_USERNAME_OR_PASSWORD", GenericAlertMessage());
			Assert.False(Authenticator.IsLoggedIn);
			OnlineGame.Alert<GenericAlert>().Hide();

			LoginAndContinue("alice", "secret1");

			Assert.True(Authenticator.IsLoggedIn);
			Assert.Equal("alice", Authenticator.DisplayName);
		}

		[Fact]
		public void SaveIsPushedAndPulledOnASecondDeviceAndTheConflictAlertKeepsTheRemoteSave()
		{
			// Device A: the cloud save routine pushes a registered player's save once the coins change.
			OnlineGame.Start();
			AccountAlerts();
			Register("bob", "secret1");
			Player.AddCoins(1000);
			OnlineGame.Frames(12, 1f);
			long coinsOnA = Player.Coins;
			RootController.Instance.SaveAll();
			string deviceA = OnlineGame.DataFolder;

			// Device B: logging in pulls the save and restarts the game with it; then B plays on and pushes.
			OnlineGame.NewDevice();
			OnlineGame.Start();
			AccountAlerts();
			LoginAndContinue("bob", "secret1");

			Assert.Equal(coinsOnA, Player.Coins);
			Player.AddCoins(50);
			OnlineGame.Frames(12, 1f);

			// Back on A, whose save is behind the cloud's: the player keeps the remote save.
			OnlineGame.Resume(deviceA);
			OnlineGame.Start();
			AccountAlerts();
			Assert.Equal(coinsOnA, Player.Coins);
			EngineHost.ApplicationPause(false);
			OnlineGame.Frames(12, 1f);

			Assert.Equal("found_conflicting_savegame", GenericAlertMessage());
			OnlineGame.Alert<GenericAlert>().transform.Find("Buttons").GetComponentsInChildren<Button>()[0].onClick.Invoke();
			OnlineGame.Frames(1);
			OnlineGame.Restart();

			Assert.Equal(coinsOnA + 50, Player.Coins);
		}
	}
}
