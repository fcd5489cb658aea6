using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Properties
{
	/// <summary>
	/// A bag of properties held as strings and parsed on read into the type asked for: numbers (invariant culture),
	/// bools, strings, enums (by name), and lists of those as comma-separated values.
	/// </summary>
	public abstract class BasePropertiesManager : IPropertiesManager
	{
		public abstract IEnumerable<string> Keys { get; }

		/// <summary>The property's text, if it is set.</summary>
		public abstract bool TryGetValue(string key, out string value);

		public bool HasProperty(string key)
		{
			string value;
			return TryGetValue(key, out value);
		}

		public T GetProperty<T>(string key, T defaultvalue)
		{
			string value;
			if (!TryGetValue(key, out value)) {
				Debug.LogWarningFormat("[Properties] '{0}' is not set, using {1}.", key, defaultvalue);
				return defaultvalue;
			}
			return Parse(key, value, defaultvalue);
		}

		public T GetOptionalProperty<T>(string key, T defaultvalue)
		{
			string value;
			return TryGetValue(key, out value) ? Parse(key, value, defaultvalue) : defaultvalue;
		}

		private static T Parse<T>(string key, string value, T defaultValue)
		{
			try {
				return (T) ParseValue(typeof(T), value);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException) {
				Debug.LogErrorFormat("[Properties] Can't read '{0}' = '{1}' as {2}, using {3}.", key, value, typeof(T).Name, defaultValue);
				return defaultValue;
			}
		}

		private static object ParseValue(Type type, string value)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var itemType = type.GetGenericArguments()[0];
				var list = (IList) Activator.CreateInstance(type);
				foreach (var item in Parser.ParseCSV(value, false)) {
					list.Add(ParseValue(itemType, item));
				}
				return list;
			}
			if (type.IsEnum) {
				return Enum.Parse(type, value, true);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
