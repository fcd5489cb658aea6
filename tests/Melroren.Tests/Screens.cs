using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using UnityEngine;

namespace Melroren.Tests
{
	/// <summary>Builds the objects a screen's scene holds, as Unity's scene loading would, and drives frames.</summary>
	public static class Screens
	{
		public static T Add<T>(string name, Transform parent) where T : Component
		{
			var gameObject = new GameObject(name, typeof(RectTransform));
			gameObject.transform.SetParent(parent, false);
			return gameObject.AddComponent<T>();
		}

		/// <summary>An alert's prefab: inactive, with its canvas and window; it shows and hides without animations.</summary>
		public static T AlertPrefab<T>() where T : Alert
		{
			var root = new GameObject(typeof(T).Name, typeof(RectTransform));
			root.SetActive(false);
			var alert = root.AddComponent<T>();
			EngineHost.SetField(alert, "canvas", root.AddComponent<Canvas>());
			EngineHost.SetField(alert, "windowRect", root.transform);
			EngineHost.SetField(alert, "animationsObject", root);
			return alert;
		}

		/// <summary>The scene's AlertController with one alert of each prefab.</summary>
		public static AlertController Alerts(params Alert[] prefabs)
		{
			var gameObject = new GameObject("Alerts");
			gameObject.SetActive(false);
			var controller = gameObject.AddComponent<AlertController>();
			var overlay = Add<Canvas>("Overlay", gameObject.transform).gameObject;
			overlay.SetActive(false);
			var fade = overlay.AddComponent<UIAnimation>();
			EngineHost.SetField(fade, "key", "Fade");
			EngineHost.SetField(fade, "target", overlay.AddComponent<CanvasGroup>());
			EngineHost.SetField(controller, "overlay", overlay);
			EngineHost.SetField(controller, "alertCamera", gameObject.AddComponent<Camera>());
			EngineHost.SetField(controller, "alertPrefabs", prefabs);
			gameObject.SetActive(true);
			return controller;
		}

		public static void Frames(int count, float deltaTime = 0.1f)
		{
			for (int i = 0; i < count; i++)
			{
				EngineHost.Frame(deltaTime);
			}
		}
	}
}
