using System;
using System.Collections.Generic;
using System.Globalization;

namespace StorageHelpers
{
	/// <summary>
	/// Typed access to a field of a storage dictionary. Values read back from a saved file come as int, long, double,
	/// string, bool, List&lt;object&gt; or Dictionary&lt;string, object&gt;; they are converted to the type asked for.
	/// </summary>
	public static class DictionaryField
	{
		public static T Get<T>(Dictionary<string, object> dict, T defaultValue, string key)
		{
			object value;
			if (dict == null || !dict.TryGetValue(key, out value)) {
				return defaultValue;
			}
			return StoredValue.Convert(value, defaultValue);
		}

		public static void Set<T>(Dictionary<string, object> dict, string key, T value)
		{
			dict[key] = value;
		}

		public static T GetIDictionaryStored<T>(Dictionary<string, object> dict, T defaultValue, string key) where T : IDictionaryStored, new()
		{
			var storage = Get<Dictionary<string, object>>(dict, null, key);
			if (storage == null) {
				return defaultValue;
			}
			var result = new T();
			result.Deserialize(storage);
			return result;
		}

		public static void SetIDictionaryStored(Dictionary<string, object> dict, string key, IDictionaryStored value)
		{
			dict[key] = value == null ? null : value.Serialize();
		}
	}

	/// <summary>A dictionary stored in a field of a storage dictionary.</summary>
	public static class SubDictionary
	{
		/// <summary>The dictionary at <paramref name="key"/>; an empty one is stored there first if there is none.</summary>
		public static Dictionary<string, object> GetOrCreate(Dictionary<string, object> dict, string key)
		{
			var result = DictionaryField.Get<Dictionary<string, object>>(dict, null, key);
			if (result == null) {
				result = new Dictionary<string, object>();
				dict[key] = result;
			}
			return result;
		}

		public static Dictionary<string, T> Get<T>(Dictionary<string, object> dict, Dictionary<string, T> defaultValue, string key)
		{
			var stored = DictionaryField.Get<Dictionary<string, object>>(dict, null, key);
			if (stored == null) {
				return defaultValue;
			}
			var result = stored as Dictionary<string, T>;
			if (result != null) {
				return result;
			}
			result = new Dictionary<string, T>();
			foreach (var pair in stored) {
				result[pair.Key] = StoredValue.Convert(pair.Value, default(T));
			}
			return result;
		}

		public static void Set<T>(Dictionary<string, object> dict, string key, Dictionary<string, T> value)
		{
			if (value == null) {
				dict[key] = null;
				return;
			}
			var stored = new Dictionary<string, object>();
			foreach (var pair in value) {
				stored[pair.Key] = pair.Value;
			}
			dict[key] = stored;
		}
	}

	/// <summary>A list of plain values stored as a List&lt;object&gt;.</summary>
	public static class SubList<T>
	{
		public static List<object> ToStorage(List<T> list)
		{
			return list.ConvertAll(item => (object) item);
		}

		public static List<T> FromStorage(List<object> list)
		{
			return list.ConvertAll(item => StoredValue.Convert(item, default(T)));
		}

		public static List<T> DeserializeOrCreateList(Dictionary<string, object> dict, string key)
		{
			var stored = DictionaryField.Get<List<object>>(dict, null, key);
			return stored == null ? new List<T>() : FromStorage(stored);
		}
	}

	/// <summary>A list of <see cref="IDictionaryStored"/> objects stored as a list of their dictionaries.</summary>
	public static class SubListDictionary<T> where T : IDictionaryStored, new()
	{
		public static List<T> FromStorage(Dictionary<string, object> dict, string key)
		{
			var result = new List<T>();
			foreach (var stored in SubList<Dictionary<string, object>>.DeserializeOrCreateList(dict, key)) {
				var item = new T();
				item.Deserialize(stored ?? new Dictionary<string, object>());
				result.Add(item);
			}
			return result;
		}

		public static List<object> ToStorage(List<T> list)
		{
			return list.ConvertAll(item => (object) item.Serialize());
		}
	}

	public static class StorageExtensions
	{
		public static List<object> ToStorage<T>(this List<T> list) where T : IDictionaryStored, new()
		{
			return SubListDictionary<T>.ToStorage(list);
		}
	}

	internal static class StoredValue
	{
		/// <summary>The stored value as a <typeparamref name="T"/>; the default if it is missing or of another kind.</summary>
		internal static T Convert<T>(object value, T defaultValue)
		{
			if (value is T) {
				return (T) value;
			}
			if (value == null) {
				return defaultValue;
			}
			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try {
				if (type.IsEnum) {
					return (T) (value is string ? Enum.Parse(type, (string) value) : Enum.ToObject(type, System.Convert.ToInt64(value)));
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) {
					return (T) System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) {
			}
			return defaultValue;
		}
	}
}
