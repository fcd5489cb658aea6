using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class MenuTests
	{
		public MenuTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		[Fact]
		public void SettingsTogglesShowAndChangeThePreferences()
		{
			GamePreferences preferences = RootController.Instance.GamePreferences;
			preferences.SoundOn = false;
			OnlineGame.Alerts(OnlineGame.Prefab<SettingsAlert>());

			Transform alert = OnlineGame.Show<SettingsAlert>().transform;
			Toggle music = alert.Find("musicToggle").GetComponent<Toggle>();
			Toggle sound = alert.Find("soundfxToggle").GetComponent<Toggle>();
			Toggle notifications = alert.Find("notificationsToggle").GetComponent<Toggle>();

			Assert.Equal(new[] { preferences.MusicOn, false, preferences.NotificationsOn }, new[] { music.isOn, sound.isOn, notifications.isOn });

			bool music0 = music.isOn, notifications0 = notifications.isOn;
			foreach (Toggle toggle in new[] { music, sound, notifications })
			{
				toggle.OnPointerClick(new PointerEventData(null));
			}

			Assert.Equal(new[] { !music0, true, !notifications0 }, new[] { preferences.MusicOn, preferences.SoundOn, preferences.NotificationsOn });
		}
	}
}
