using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace IXBERO.Storage
{
	/// <summary>
	/// The game's persistent data: one root dictionary per <see cref="StorageLifecycle"/>, saved as JSON to a file
	/// under Application.persistentDataPath (the Session lifecycle lives in memory only). Values are null, strings,
	/// bools, numbers, enums, List&lt;object&gt; and Dictionary&lt;string, object&gt;; numbers come back as int (if they fit), long or double.
	/// </summary>
	public sealed class Storage
	{
		private const string FolderName = "Storage";

		/// <summary>
		/// One instance per lifecycle, kept until persistentDataPath changes.
		/// </summary>
		private static readonly Dictionary<StorageLifecycle, Storage> _storages = new Dictionary<StorageLifecycle, Storage>();
		private static string _dataPath;

		private readonly StorageLifecycle _lifecycle;

		private Storage(StorageLifecycle lifecycle)
		{
			_lifecycle = lifecycle;
		}

		/// <summary>The latest problem met while saving.</summary>
		public static StorageWarning StorageWarning { get; private set; }

		public Dictionary<string, object> Root { get; set; }

		private string FilePath
		{
			get { return Path.Combine(_dataPath, FolderName, _lifecycle + ".json"); }
		}

		/// <summary>The storage of a lifecycle, loaded from its file the first time (or when the data folder changed).</summary>
		public static Storage Get(StorageLifecycle lifecycle)
		{
			string dataPath = Application.persistentDataPath;
			if (dataPath != _dataPath) {
				// The cached storages are dropped without saving, so SaveAll only writes the ones
				// gotten since the change.
				_storages.Clear();
				_dataPath = dataPath;
			}

			Storage storage;
			if (!_storages.TryGetValue(lifecycle, out storage)) {
				storage = new Storage(lifecycle);
				storage.Load();
				_storages[lifecycle] = storage;
			}
			return storage;
		}

		public static void SaveAll()
		{
			foreach (var storage in _storages.Values) {
				storage.Save();
			}
		}

		/// <summary>(Re)reads the root from the lifecycle's file; an empty root if there is none.</summary>
		public void Load()
		{
			// The Session lifecycle is never read from disk and always starts empty.
			bool saved = _lifecycle != StorageLifecycle.Session && File.Exists(FilePath);
			// Malformed JSON, or a file whose top level is not an object, makes this throw out of
			// Load and Get.
			Root = saved ? StringToDict(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
		}

		public void Save()
		{
			if (_lifecycle == StorageLifecycle.Session) {
				return;
			}
			try {
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				// Writing to a temp file first means a failed write leaves the previous file
				// intact.
				string tempPath = FilePath + ".tmp";
				File.WriteAllText(tempPath, DictToString(Root));
				if (File.Exists(FilePath)) {
					// File.Replace needs an existing destination, so the first save moves the temp
					// file instead.
					File.Replace(tempPath, FilePath, null);
				}
				else {
					File.Move(tempPath, FilePath);
				}
			}
			catch (UnauthorizedAccessException e) {
				Debug.LogWarningFormat("[Storage] Can't save {0}: {1}", _lifecycle, e.Message);
				// Only the latest failure is kept, and a later successful save does not reset it.
				StorageWarning = StorageWarning.CreateDirectoryUnauthorizedException;
			}
			catch (IOException e) {
				Debug.LogWarningFormat("[Storage] Can't save {0}: {1}", _lifecycle, e.Message);
				// Every IOException is reported as DiskFull.
				StorageWarning = StorageWarning.DiskFull;
			}
		}

		public static string DictToString(Dictionary<string, object> dict)
		{
			return JsonSerializer.Serialize(dict);
		}

		public static Dictionary<string, object> StringToDict(string text)
		{
			using (var document = JsonDocument.Parse(text)) {
				return (Dictionary<string, object>) FromJson(document.RootElement);
			}
		}

		/// <summary>Whether the value is of a type that storage can hold.</summary>
		public static bool VerifyType(object value)
		{
			// JsonSerializer writes an enum as its number by default, so it reads back as an int,
			// not as the enum.
			return value == null || value is string || value is bool || value is Enum || value.GetType().IsPrimitive
				|| value is List<object> || value is Dictionary<string, object>;
		}

		private static object FromJson(JsonElement element)
		{
			switch (element.ValueKind) {
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject()) {
						dict[property.Name] = FromJson(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray()) {
						list.Add(FromJson(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int integer;
					long number;
					// The smallest fitting type wins: 5 becomes int, 3000000000 becomes long, 1.5
					// becomes double.
					return element.TryGetInt32(out integer) ? (object) integer
						: element.TryGetInt64(out number) ? (object) number : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					// A JSON null reads back as null.
					return null;
			}
		}
	}
}
