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

		/// <summary>Resets the engine and points the data folder at a new empty folder (the one of the previous device is deleted).</summary>
		public static void NewDevice()
		{
			EngineHost.Reset();
			string devices = Path.Combine(Path.GetTempPath(), "melroren-test-devices");
			if (Directory.Exists(devices)) {
				Directory.Delete(devices, true);
			}
			Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", Path.Combine(devices, Guid.NewGuid().ToString("N")));
		}

		public static void Start(Dictionary<string, object> gameStorageOverride = null)
		{
			RootController.Create(BalanceText, gameStorageOverride);
		}
	}
}
