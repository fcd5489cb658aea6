using System;
using System.Collections.Generic;
using System.IO;
using MELROREN.Controller;
using UnityEngine;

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

		/// <summary>Resets the engine and points the data folder at a new empty folder.</summary>
		public static void NewDevice()
		{
			EngineHost.Reset();
			Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", Path.Combine(Devices, Guid.NewGuid().ToString("N")));
		}

		public static void Start(Dictionary<string, object> gameStorageOverride = null)
		{
			RootController.Create(BalanceText, gameStorageOverride);
		}
	}
}
