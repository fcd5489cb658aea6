/*
 * Tests that drive the game's screens through the OnlineGame helpers and frame stepping. Each test
 * starts from a fresh device, opens a view or alert, acts on it as a player would, and then checks
 * the visible widgets, the saved preferences, the Android notification queue or the active scene.
 */
using System.Collections.Generic;
using MELROREN;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.SceneLoading;
using MELROREN.UI;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// xUnit never runs tests of the same collection in parallel, so tests sharing the "Engine"
	/// collection cannot disturb each other's engine state.
	/// </summary>
	[Collection("Engine")]
	public class UiTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so each test begins on a new device from
		/// TestGame.NewDevice.
		/// </summary>
		public UiTests()
		{
			TestGame.NewDevice();
		}

		[Fact]
		public void SettingsTogglesShowAndChangeThePreferences()
		{
			TestGame.Start();
			GamePreferences preferences = RootController.Instance.GamePreferences;
			preferences.SoundOn = false;
			OnlineGame.Alerts(OnlineGame.Prefab<SettingsAlert>());

			OnlineGame.Prefab<CommunityView>().OnSettingsClicked();
			OnlineGame.Frames(1);
			Transform alert = OnlineGame.Alert<SettingsAlert>().transform;
			Toggle music = alert.Find("musicToggle").GetComponent<Toggle>();
			Toggle sound = alert.Find("soundfxToggle").GetComponent<Toggle>();
			Toggle notifications = alert.Find("notificationsToggle").GetComponent<Toggle>();

			// Sound must show off because it was set false above; music and notifications only
			// have to mirror whatever the preferences already hold.
			Assert.Equal(new[] { preferences.MusicOn, false, preferences.NotificationsOn }, new[] { music.isOn, sound.isOn, notifications.isOn });

			// The starting states are recorded because their defaults are not fixed here; one
			// click on each toggle must invert them.
			bool music0 = music.isOn, notifications0 = notifications.isOn;
			foreach (Toggle toggle in new[] { music, sound, notifications })
			{
				// One click per toggle flips it once, so sound goes from false to true and the
				// other two invert.
				toggle.OnPointerClick(new PointerEventData(null));
			}

			Assert.Equal(new[] { !music0, true, !notifications0 }, new[] { preferences.MusicOn, preferences.SoundOn, preferences.NotificationsOn });
		}

		[Fact]
		public void LockedViewShowsTheReasonFirstLockedTheGameFor()
		{
			// Fills the versionLockDates setting with one version and lock time, which makes the
			// first scene the locked view.
			string balance = TestGame.BalanceText.Replace("game.versionLockDates=", "game.versionLockDates=1.4.12,01/01/2020 0:00");
			Assert.Equal("LockedGameView", TestGame.StartFirstScene(balance));
			Assert.Equal(LockReason.BetaEnded, ((LockedGameSceneData) Loader.CurrentSceneData).Reason);

			var view = OnlineGame.Prefab<LockedGameViewController>();
			view.gameObject.SetActive(true);

			Assert.Equal("The beta of Battle Cards Savage Heroes MELROREN has ended. Thank you for playing!", view.transform.Find("reasonText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("Send feedback", view.transform.Find("actionButtonText").GetComponent<TextMeshProUGUI>().text);
			Assert.True(view.transform.Find("actionButton").gameObject.activeSelf);
		}

		[Fact]
		public void NotificationsAreScheduledWhenTheAppPausesAndCancelledWhenItResumes()
		{
			TestGame.Start();
			RootController.Instance.ShopController.Init();
			CardPackRootController cardPacks = RootController.Instance.CardPackController;
			cardPacks.AddCardPackPromise(CardPackType.Bronze);
			cardPacks.StartOpeningSlot(0);
			// The cast truncates the seconds left on the unlocking slot; one scheduled
			// notification must use exactly this value.
			int unlockingSeconds = (int)cardPacks.CurrentlyUnlockingSlot.TimeLeft.TotalSeconds;
			new GameObject("Notifications").AddComponent<LocalNotificationScheduler>();

			EngineHost.ApplicationPause(true);
			var seconds = new List<AndroidNotificationConfiguration>(EtceteraAndroid.ScheduledNotifications.Values).ConvertAll(n => n.secondsFromNow);
			Assert.Contains(unlockingSeconds, seconds);
			// No notification may be scheduled less than 180 seconds ahead.
			Assert.All(seconds, s => Assert.True(s >= 180));

			EngineHost.ApplicationPause(false);
			Assert.Empty(EtceteraAndroid.ScheduledNotifications);

			// Started again after a pause: the ids read back from the save cancel the old notifications.
			EngineHost.ApplicationPause(true);
			// A restart while notifications are still scheduled must log no exceptions while the
			// scheduler cancels them using ids read from the save.
			using (var logged = new LoggedExceptions())
			{
				TestGame.Restart();
				TestGame.Start();
				new GameObject("Notifications").AddComponent<LocalNotificationScheduler>();
				Assert.Empty(logged.Messages);
			}
			Assert.Empty(EtceteraAndroid.ScheduledNotifications);

			// With notifications switched off, pausing must leave the queue empty.
			RootController.Instance.GamePreferences.NotificationsOn = false;
			EngineHost.ApplicationPause(true);
			Assert.Empty(EtceteraAndroid.ScheduledNotifications);
		}

		[Fact]
		public void IntroWelcomesOnTheFirstRunUntilContinueAndGoesStraightOnLater()
		{
			var intro = OnlineGame.Prefab<IntroVideoPlayer>();
			intro.gameObject.SetActive(true);
			OnlineGame.Frames(2);
			Assert.True(intro.transform.Find("welcomeScreenRoot").gameObject.activeSelf);
			// On a first run the welcome screen waits for the player, so the First scene is not
			// loaded yet.
			Assert.NotEqual("First", SceneManager.GetActiveScene().name);

			intro.OnContinueClicked();
			OnlineGame.Frames(1);
			Assert.Equal("First", SceneManager.GetActiveScene().name);

			// The next run: the scene is left for First at once.
			intro = OnlineGame.Prefab<IntroVideoPlayer>();
			intro.gameObject.SetActive(true);
			OnlineGame.Frames(1);
			// Unity's overloaded == treats a destroyed object as null, so this checks that the
			// intro object was destroyed when the scene changed.
			Assert.True(intro == null);
			Assert.Equal("First", SceneManager.GetActiveScene().name);
		}
	}
}
