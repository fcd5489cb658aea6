// The start of the game without Unity: it does Unity's part for the first scene and no more. It creates the first scene's
// objects (First with the shipped balance file, and the inactive initializers that First wakes and that stay across scene
// loads), then runs frames, printing each scene the game loads and the player's state. The "Restart" scene (a player
// change, a save restored from the cloud) replaces the first scene's objects with new ones, as the game starts again.
using System;
using MELROREN;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melroren.Host
{
	public static class Program
	{
		private const float FrameTime = 1f / 60f;

		private static GameObject _initializers;

		public static int Main(string[] args)
		{
			int frames = 600;
			int index = Array.IndexOf(args, "--frames");
			if (index >= 0 && (index + 1 >= args.Length || !int.TryParse(args[index + 1], out frames) || frames < 0))
			{
				Console.Error.WriteLine("usage: --frames N  (the number of frames to run, {0} by default)", 600);
				return 2;
			}

			SceneManager.sceneLoaded += OnSceneLoaded;
			CreateFirstScene();
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Frame(FrameTime);
			}
			PrintState();
			return 0;
		}

		private static void CreateFirstScene()
		{
			var initializers = new GameObject("initializers");
			initializers.SetActive(false);
			initializers.AddComponent<MELROREN.SceneLoading.DontDestroyOnLoad>();
			initializers.AddComponent<GameSparksUnity>();
			initializers.AddComponent<CloudSaveRoutineController>();
			initializers.AddComponent<StorageController>();
			initializers.AddComponent<StorageChecker>();
			initializers.AddComponent<CardPackTimedHandler>();
			initializers.AddComponent<MELROREN.Webservice.WebClient>();
			initializers.AddComponent<ExceptionReporter>();
			initializers.AddComponent<FacebookController>();
			initializers.AddComponent<MELROREN.LocalNotificationScheduler>();

			var first = new GameObject("First").AddComponent<First>();
			EngineHost.SetField(first, "propertiesAsset", Resources.Load<TextAsset>("Balancing/properties"));
			EngineHost.SetField(first, "initializers", initializers);
			_initializers = initializers;
		}

		private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			Console.WriteLine("[host] scene loaded: {0}", scene.name);
			if (scene.name == "Restart")
			{
				UnityEngine.Object.DestroyImmediate(_initializers);
				CreateFirstScene();
			}
			else
			{
				PrintState();
			}
		}

		private static void PrintState()
		{
			Player player = RootController.Instance.Player;
			Console.WriteLine("[host] level {0}, coins {1}, diamonds {2}, deck {3}", player.Level, player.Coins, player.Diamonds,
				string.Join(",", player.ActiveBattleDeck.ToCardNames()));
		}
	}
}
