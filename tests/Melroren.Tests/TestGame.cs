using System;
using System.Collections.Generic;
using System.IO;
using IXBERO.Storage;
using MELROREN;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.SceneLoading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melroren.Tests
{
	/// <summary>Starts the game's model as First does, on a fresh engine and an empty data folder.</summary>
	public static class TestGame
	{
		public static string BalanceText
		{
			get { return Resources.Load<TextAsset>("Balancing/properties").text; }
		}

		// Inside the Engine collection's data folder, which is deleted after the tests.
		private static readonly string Devices = Path.Combine(Application.persistentDataPath, "devices");

		/// <summary>Resets the engine and the scene data and points the data folder at a new empty folder.</summary>
		public static void NewDevice()
		{
			EngineHost.Reset();
			// Clears the static scene data a previous test may have left, set through reflection.
			typeof(Loader).GetProperty("CurrentSceneData").SetValue(null, null);
			// A new folder for each device, so every test starts with no saves on disk.
			Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", Path.Combine(Devices, Guid.NewGuid().ToString("N")));
		}

		public static void Start(Dictionary<string, object> gameStorageOverride = null)
		{
			RootController.Create(BalanceText, gameStorageOverride);
		}

		/// <summary>Starts the app again on the same device: the engine is new and the saves are read from disk.</summary>
		public static void Restart()
		{
			EngineHost.Reset();
			// Every lifecycle is reloaded, so the in-memory roots match what was last saved, as on
			// a real restart.
			foreach (StorageLifecycle lifecycle in Enum.GetValues(typeof(StorageLifecycle))) {
				Storage.Get(lifecycle).Load();
			}
		}

		/// <summary>Wins every checkpoint of the first territory, its boss last.</summary>
		public static void BeatFirstTerritory()
		{
			foreach (CheckpointData checkpoint in RootController.Instance.CampaignController.GetTerritory(0).Checkpoints)
			{
				checkpoint.BattleEnded(true);
			}
		}

		/// <summary>Creates the first scene's First as Unity does, with the balance text, and runs frames until the scene it loads.</summary>
		public static string StartFirstScene(string balanceText = null)
		{
			var initializers = new GameObject("initializers");
			initializers.SetActive(false);
			var first = new GameObject("First").AddComponent<First>();
			// The balance text can be replaced to test how First reacts to other properties.
			EngineHost.SetField(first, "propertiesAsset", new TextAsset(balanceText ?? BalanceText));
			EngineHost.SetField(first, "initializers", initializers);
			// Two frames run before the active scene is read, so the load that First starts has
			// taken effect.
			EngineHost.Frame(0.1f);
			EngineHost.Frame(0.1f);
			return SceneManager.GetActiveScene().name;
		}
	}
}
