using System;
using System.Reflection;
using GameSparks.Core;
using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using IXBERO.Storage;
using MELROREN;
using MELROREN.SceneLoading;
using MelrorenWebService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melroren.Tests
{
	/// <summary>
	/// Starts the game as the host does, with the first scene's initializers that go online, against new stand-in servers;
	/// builds the scene objects (alerts, views) with their serialized fields filled.
	/// </summary>
	public static class OnlineGame
	{
		static GameObject _initializers;

		/// <summary>A new device and new, empty GameSparks and web service servers.</summary>
		public static void NewServers()
		{
			GSServer.Instance = new GSServer();
			WebServiceServer.Instance = new WebServiceServer();
			NewDevice();
		}

		/// <summary>Another device (a new data folder and device id) against the same servers.</summary>
		public static void NewDevice()
		{
			TestGame.NewDevice();
			GS.Reset();
		}

		public static string DataFolder
		{
			get { return Environment.GetEnvironmentVariable("MELROREN_DATA_PATH"); }
		}

		/// <summary>
		/// The app ends on this device (it is not used again: its GameSparks session goes) and starts again on the device of
		/// the given data folder, which reads its saves from disk.
		/// </summary>
		public static void Resume(string dataFolder)
		{
			GS.Reset();
			EngineHost.Reset();
			Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", dataFolder);
			foreach (StorageLifecycle lifecycle in Enum.GetValues(typeof(StorageLifecycle)))
			{
				Storage.Get(lifecycle).Load();
			}
		}

		/// <summary>Creates the first scene as the host does and runs frames until the game is online and its scene loaded.</summary>
		public static void Start()
		{
			var initializers = _initializers = new GameObject("initializers");
			initializers.SetActive(false);
			initializers.AddComponent<DontDestroyOnLoad>();
			initializers.AddComponent<GameSparksUnity>();
			initializers.AddComponent<CloudSaveRoutineController>();
			initializers.AddComponent<FacebookController>();
			var first = new GameObject("First").AddComponent<First>();
			EngineHost.SetField(first, "propertiesAsset", new TextAsset(TestGame.BalanceText));
			EngineHost.SetField(first, "initializers", initializers);
			Frames(3);
		}

		/// <summary>The game loaded the "Restart" scene: the first scene starts again, as on the host.</summary>
		public static void Restart()
		{
			Assert("Restart" == SceneManager.GetActiveScene().name, "the game did not restart");
			UnityEngine.Object.DestroyImmediate(_initializers);
			Start();
		}

		public static void Frames(int count, float deltaTime = 0.1f)
		{
			for (int i = 0; i < count; i++)
			{
				EngineHost.Frame(deltaTime);
			}
		}

		/// <summary>The scene's AlertController with the given alert prefabs.</summary>
		public static AlertController Alerts(params Alert[] prefabs)
		{
			var gameObject = new GameObject("Alerts");
			gameObject.SetActive(false);
			var controller = gameObject.AddComponent<AlertController>();
			var overlay = new GameObject("Overlay");
			overlay.transform.SetParent(gameObject.transform, false);
			overlay.SetActive(false);
			overlay.AddComponent<Canvas>();
			var fade = overlay.AddComponent<UIAnimation>();
			EngineHost.SetField(fade, "key", "Fade");
			EngineHost.SetField(fade, "target", overlay.AddComponent<CanvasGroup>());
			EngineHost.SetField(controller, "overlay", overlay);
			EngineHost.SetField(controller, "alertCamera", new GameObject("AlertCamera").AddComponent<Camera>());
			EngineHost.SetField(controller, "alertPrefabs", prefabs);
			gameObject.SetActive(true);
			return controller;
		}

		public static T Alert<T>() where T : Alert
		{
			return (T) AlertController.Instance.GetAlert<T>();
		}

		/// <summary>Shows the alert and runs a frame, so that it has started.</summary>
		public static T Show<T>() where T : Alert
		{
			AlertController.Instance.Show<T>();
			Frames(1);
			return Alert<T>();
		}

		/// <summary>
		/// An inactive object holding a T, each of whose unset serialized fields of a component or GameObject type is a child of its own,
		/// as a prefab made in the editor holds them (a field holding a prefab gets one made the same way).
		/// </summary>
		public static T Prefab<T>() where T : Component
		{
			return (T) Prefab(typeof(T), 2);
		}

		static Component Prefab(Type type, int depth)
		{
			var root = new GameObject(type.Name, typeof(RectTransform));
			root.SetActive(false);
			Component component = root.AddComponent(type);
			for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
					if (!serialized || (field.GetValue(component) != null && !field.GetValue(component).Equals(null)))
					{
						continue;
					}
					if (field.FieldType == typeof(GameObject))
					{
						field.SetValue(component, Child(field.Name, root).gameObject);
					}
					else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && depth > 0
						&& field.Name.EndsWith("Prefab", StringComparison.Ordinal))
					{
						field.SetValue(component, Prefab(field.FieldType, depth - 1));
					}
					else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
					{
						field.SetValue(component, field.FieldType == typeof(Transform) || field.FieldType == typeof(RectTransform)
							? Child(field.Name, root) : Child(field.Name, root).gameObject.AddComponent(field.FieldType));
					}
				}
			}
			return component;
		}

		static Transform Child(string name, GameObject parent)
		{
			var child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform, false);
			return child.transform;
		}

		static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				throw new InvalidOperationException(message);
			}
		}
	}
}
