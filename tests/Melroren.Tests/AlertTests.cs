/*
 * Drives the alert controller through queued and overlapping alerts, using the generic alert
 * prefab with 0.2-second show and hide animations added so that each status change takes several
 * frames. Each test builds the controller through OnlineGame.Alerts, reaches its overlay and alert
 * by name or type, and queues alerts with Show. It presses the shown button through its onClick
 * event, then reads status, text and active flags after a counted run of frames.
 */
using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// Being in the Engine collection makes xUnit run these tests one after another, not beside
	/// other tests that use the same static engine state.
	/// </summary>
	[Collection("Engine")]
	public class AlertTests
	{
		public AlertTests()
		{
			// xUnit creates a new instance for each test, so the engine is reset before every one.
			EngineHost.Reset();
		}

		static void AddAnimation(GameObject gameObject, string key, CanvasGroup target)
		{
			var animation = gameObject.AddComponent<UIAnimation>();
			EngineHost.SetField(animation, "key", key);
			EngineHost.SetField(animation, "duration", 0.2f);
			EngineHost.SetField(animation, "target", target);
		}

		// The generic alert prefab with its show and hide animations.
		static GenericAlert AnimatedGenericAlertPrefab()
		{
			var alert = MainView.GenericAlertPrefab(new SceneObjects());
			var canvasGroup = alert.transform.Find("canvasGroup").GetComponent<CanvasGroup>();
			var animations = alert.transform.Find("animationsObject").gameObject;
			AddAnimation(animations, "Alert.Show", canvasGroup);
			AddAnimation(animations, "Alert.Hide", canvasGroup);
			return alert;
		}

		/// <summary>
		/// The first active button under buttonContainer, which belongs to the alert currently
		/// shown.
		/// </summary>
		static Button ShownButton(Alert alert)
		{
			return alert.transform.Find("buttonContainer").GetComponentInChildren<Button>();
		}

		[Fact]
		public void SecondAlertWaitsForTheFirstAndBothHideInTurn()
		{
			AlertController controller = OnlineGame.Alerts(AnimatedGenericAlertPrefab());
			GameObject overlay = controller.transform.Find("Overlay").gameObject;
			var alert = (GenericAlert)controller.GetAlert<GenericAlert>();
			var message = alert.transform.Find("message").GetComponent<TextMeshProUGUI>();

			controller.Show<GenericAlert>(a => a.LookLikeOkAlert("you_need_more_coins".Key()));
			controller.Show<GenericAlert>(a => a.LookLikeOkAlert("you_need_more_diamonds".Key()));
			OnlineGame.Frames(3);

			Assert.Equal(AlertStatus.Shown, alert.Status);
			Assert.Equal("You need more coins.", message.text);
			Assert.Equal("OK", ShownButton(alert).GetComponentInChildren<TextMeshProUGUI>().text);

			ShownButton(alert).onClick.Invoke();
			OnlineGame.Frames(5);

			Assert.Equal(AlertStatus.Shown, alert.Status);
			Assert.Equal("You need more diamonds.", message.text);
			// One active button after the second show, so the first alert's button was not left
			// beside the new one.
			Assert.Single(alert.transform.Find("buttonContainer").GetComponentsInChildren<Button>());

			ShownButton(alert).onClick.Invoke();
			OnlineGame.Frames(5);

			Assert.False(controller.IsAlertShowing());
			Assert.False(alert.gameObject.activeSelf);
			Assert.False(overlay.activeSelf);
		}

		[Fact]
		public void AlertShownWhileTheOverlayFadesOutKeepsTheOverlay()
		{
			AlertController controller = OnlineGame.Alerts(AnimatedGenericAlertPrefab());
			GameObject overlay = controller.transform.Find("Overlay").gameObject;
			// The overlay's fade is stretched to half a second so that the second Show, three
			// frames after the click, lands while the fade still runs.
			EngineHost.SetField(overlay.GetComponent<UIAnimation>(), "duration", 0.5f);
			var alert = (GenericAlert)controller.GetAlert<GenericAlert>();
			controller.Show<GenericAlert>(a => a.LookLikeOkAlert("you_need_more_coins".Key()));
			OnlineGame.Frames(3);

			ShownButton(alert).onClick.Invoke();
			OnlineGame.Frames(3);
			controller.Show<GenericAlert>(a => a.LookLikeOkAlert("you_need_more_diamonds".Key()));
			OnlineGame.Frames(8);

			Assert.Equal(AlertStatus.Shown, alert.Status);
			Assert.True(overlay.activeSelf);
		}
	}
}
