using System;
using GameSparks.Core;
using IXBERO.AlertSystem;
using IXBERO.AlertSystem.Animation;
using IXBERO.Storage;
using MELROREN;
using MELROREN.SceneLoading;
using MELROREN.Webservice;
using MelrorenWebService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melroren.Tests
{
	/// <summary>
	/// Starts the game as the host does, with the first scene's initializers that go online, against new stand-in servers;
	/// builds the scene's alerts and views.
	/// </summary>
	public static class OnlineGame
	{
		/// <summary>
		/// Kept so Restart can destroy this run's initializers before Start creates a second set.
		/// </summary>
		static GameObject _initializers;

		/// <summary>A new device and new, empty GameSparks and web service servers.</summary>
		public static void NewServers()
		{
			// The servers are replaced before the device, so the new device signs in against empty
			// servers.
			GSServer.Instance = new GSServer();
			WebServiceServer.Instance = new WebServiceServer();
			NewDevice();
		}

		/// <summary>Another device (a new data folder and device id) against the same servers.</summary>
		public static void NewDevice()
		{
			TestGame.NewDevice();
			// Drops the GameSparks SDK's connection state so the next Start connects afresh.
			GS.Reset();
		}

		public static string DataFolder
		{
			get { return Environment.GetEnvironmentVariable("MELROREN_DATA_PATH"); }
		}

		/// <summary>
		/// The app ends and starts again on the device of the given data folder (this one or another), which reads its saves
		/// from disk and, as the SDK does, signs in again with the GameSparks session it kept there.
		/// </summary>
		public static void Resume(string dataFolder)
		{
			NewDevice(); // GameSparks disconnects, in a new folder: the devices' sessions stay
			// NewDevice points the data path at a new folder. This must come after it, so the
			// loads below read the given folder.
			Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", dataFolder);
			// Every lifecycle is loaded, not only Game, because Forever holds the sign-in data.
			foreach (StorageLifecycle lifecycle in Enum.GetValues(typeof(StorageLifecycle)))
			{
				Storage.Get(lifecycle).Load();
			}
		}

		/// <summary>Creates the first scene as the host does and runs frames until the game is online and its scene loaded.</summary>
		public static void Start()
		{
			var initializers = _initializers = new GameObject("initializers");
			// Inactive so the components added below don't run Awake until the object is activated
			// with all of them in place.
			initializers.SetActive(false);
			initializers.AddComponent<DontDestroyOnLoad>();
			initializers.AddComponent<GameSparksUnity>();
			initializers.AddComponent<CloudSaveRoutineController>();
			initializers.AddComponent<ExceptionReporter>();
			initializers.AddComponent<WebClient>();
			initializers.AddComponent<FacebookController>();
			var first = new GameObject("First").AddComponent<First>();
			// Sets the serialized fields that the first scene would otherwise provide.
			EngineHost.SetField(first, "propertiesAsset", new TextAsset(TestGame.BalanceText));
			EngineHost.SetField(first, "initializers", initializers);
			Frames(3);
		}

		/// <summary>Once the game has loaded the "Restart" scene, the first scene starts again, as on the host.</summary>
		public static void Restart()
		{
			// Waits up to 50 frames of 0.1 s (5 s of game time) for the Restart scene.
			for (int i = 0; i < 50 && SceneManager.GetActiveScene().name != "Restart"; i++)
			{
				EngineHost.Frame(0.1f);
			}
			Assert("Restart" == SceneManager.GetActiveScene().name, "the game did not restart");
			// DestroyImmediate rather than Destroy, so the old initializers are gone before Start
			// adds new ones in the same frame.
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
			return BattleView.Alerts(new SceneObjects(), null, prefabs);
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
		/// An inactive object holding a T, its fields filled as the scene holds them (SceneObjects, with the card presenters'
		/// art and trait icons); <paramref name="before"/> sets fields first.
		/// </summary>
		public static T Prefab<T>(Action<SceneObjects, T> before = null) where T : Component
		{
			// Sizes the arrays Fill hands out: no trait presenters, and four frame and back images
			// for each of 2D and 3D.
			var objects = new SceneObjects()
				.Length("TraitIconList.traitPresenters", 0)
				.Length("frameImages2D", 4).Length("backImages2D", 4).Length("frameImages3D", 4).Length("backImages3D", 4);
			objects.Share(BattleView.TraitIcons(objects));
			var gameObject = new GameObject(typeof(T).Name, typeof(RectTransform));
			// Inactive so the component does not run Awake before its fields are filled.
			gameObject.SetActive(false);
			T component = gameObject.AddComponent<T>();
			if (before != null)
			{
				before(objects, component);
			}
			return (T) objects.Fill(component);
		}

		/// <summary>
		/// Throws InvalidOperationException so a failed wait stops the calling test.
		/// </summary>
		static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				throw new InvalidOperationException(message);
			}
		}
	}
}
