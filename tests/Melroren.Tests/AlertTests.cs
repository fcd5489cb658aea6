using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class AlertTests
	{
		public AlertTests()
		{
			EngineHost.Reset();
		}

		static void AddAnimation(GameObject gameObject, string key, CanvasGroup target)
		{
			var animation = gameObject.AddComponent<UIAnimation>();
			EngineHost.SetField(animation, "key", key);
			EngineHost.SetField(animation, "duration", 0.2f);
			EngineHost.SetField(animation, "target", target);
		}

		// The generic alert prefab as the scene holds it: a canvas with a message, a button template, a close button and
		// its show and hide animations.
		internal static GenericAlert GenericAlertPrefab()
		{
			var root = new GameObject("GenericAlert", typeof(RectTransform));
			root.SetActive(false);
			var alert = root.AddComponent<GenericAlert>();
			var canvasGroup = root.AddComponent<CanvasGroup>();
			var button = BattleView.Child("Button", root.transform).AddComponent<Button>();
			BattleView.Child("Label", button.transform).AddComponent<TextMeshProUGUI>();
			var animations = BattleView.Child("Animations", root.transform);
			AddAnimation(animations, "Alert.Show", canvasGroup);
			AddAnimation(animations, "Alert.Hide", canvasGroup);

			EngineHost.SetField(alert, "canvas", root.AddComponent<Canvas>());
			EngineHost.SetField(alert, "canvasGroup", canvasGroup);
			EngineHost.SetField(alert, "windowRect", root.transform);
			EngineHost.SetField(alert, "animationsObject", animations);
			EngineHost.SetField(alert, "message", BattleView.Child("Message", root.transform).AddComponent<TextMeshProUGUI>());
			EngineHost.SetField(alert, "buttonPrefab", button);
			EngineHost.SetField(alert, "buttonContainer", BattleView.Child("Buttons", root.transform).transform);
			EngineHost.SetField(alert, "closeButton", BattleView.Child("Close", root.transform).AddComponent<Button>());
			return alert;
		}

		static Button ShownButton(Alert alert)
		{
			return alert.transform.Find("Buttons").GetComponentInChildren<Button>();
		}

		[Fact]
		public void SecondAlertWaitsForTheFirstAndBothHideInTurn()
		{
			AlertController controller = OnlineGame.Alerts(GenericAlertPrefab());
			GameObject overlay = controller.transform.Find("Overlay").gameObject;
			var alert = (GenericAlert)controller.GetAlert<GenericAlert>();
			var message = alert.transform.Find("Message").GetComponent<TextMeshProUGUI>();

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
			Assert.Single(alert.transform.Find("Buttons").GetComponentsInChildren<Button>());

			ShownButton(alert).onClick.Invoke();
			OnlineGame.Frames(5);

			Assert.False(controller.IsAlertShowing());
			Assert.False(alert.gameObject.activeSelf);
			Assert.False(overlay.activeSelf);
		}
	}
}
