// Stands in for Unity's UnityEngine.Application: the data folder (MELROREN_DATA_PATH), the log event and what the code sets.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("MELROREN_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melroren");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get { return Path.GetTempPath(); }
		}

		public static string identifier
		{
			get { return "com.sellador.melroren"; }
		}

		public static int targetFrameRate { get; set; }

		/// <summary>
		/// This does nothing here. Unity hands the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
		}

		public static void Quit()
		{
		}
	}
}
