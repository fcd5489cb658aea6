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
			var prefab = Screens.AlertPrefab<SettingsAlert>();
			foreach (string toggle in new[] { "musicToggle", "soundfxToggle", "notificationsToggle" })
			{
				EngineHost.SetField(prefab, toggle, Screens.Add<Toggle>(toggle, prefab.transform));
			}
			EngineHost.SetField(prefab, "version", Screens.Add<TextMeshProUGUI>("version", prefab.transform));
			AlertController alerts = Screens.Alerts(prefab);

			alerts.Show<SettingsAlert>();
			Screens.Frames(1);
			Transform alert = alerts.GetAlert<SettingsAlert>().transform;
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
