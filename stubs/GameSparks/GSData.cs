// Stand-in for the GameSparks SDK's data classes (GSData, GSObject, GSRequestData) and its JSON codec (GSJson).
// A GSData wraps a string-keyed dictionary; requests and responses travel as JSON between GS and GSServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GameSparks.Core
{
	public class GSData
	{
		public GSData() : this(new Dictionary<string, object>()) { }

		public GSData(IDictionary<string, object> data)
		{
			BaseData = data;
		}

		public IDictionary<string, object> BaseData { get; set; }

		public string JSON { get { return GSJson.To(BaseData); } }

		public override string ToString() { return JSON; }

		public bool ContainsKey(string key) { return BaseData.ContainsKey(key); }

		object Get(string key)
		{
			object value;
			return BaseData.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key)
		{
			object value = Get(key);
			return value is IConvertible ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
		}

		double? GetNumber(string key)
		{
			object value = Get(key);
			return value is string || value is bool || !(value is IConvertible) ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public int? GetInt(string key) { double? n = GetNumber(key); return n.HasValue ? (int)n.Value : (int?)null; }

		public long? GetLong(string key)
		{
			object value = Get(key);
			if (value is long)
				return (long)value;
			double? n = GetNumber(key);
			return n.HasValue ? (long)n.Value : (long?)null;
		}

		public float? GetFloat(string key) { double? n = GetNumber(key); return n.HasValue ? (float)n.Value : (float?)null; }

		public bool? GetBoolean(string key) { return Get(key) as bool?; }

		public GSData GetGSData(string key) { return ToGSData(Get(key)); }

		public List<GSData> GetGSDataList(string key)
		{
			IList list = Get(key) as IList;
			if (list == null)
				return null;
			List<GSData> result = new List<GSData>();
			foreach (object item in list)
				result.Add(ToGSData(item));
			return result;
		}

		static GSData ToGSData(object value)
		{
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			return value as GSData ?? (dict != null ? new GSData(dict) : null);
		}
	}

	public class GSObject : GSData
	{
		public GSObject(IDictionary<string, object> data) : base(data) { }
	}

	public class GSRequestData : GSData
	{
		public GSRequestData AddString(string key, string value) { BaseData[key] = value; return this; }

		public GSRequestData AddBoolean(string key, bool value) { BaseData[key] = value; return this; }

		public GSRequestData AddNumber(string key, long value) { BaseData[key] = value; return this; }

		public GSRequestData AddObject(string key, GSData value) { BaseData[key] = value; return this; }
	}

	/// <summary>JSON text to and from plain values: objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;,
	/// whole numbers long, other numbers double.</summary>
	public static class GSJson
	{
		public static object From(string json)
		{
			int i = 0;
			object value = Read(json, ref i);
			SkipSpace(json, ref i);
			if (i != json.Length)
				throw new FormatException("Unexpected text after JSON value at " + i);
			return value;
		}

		internal static string To(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value is GSData)
				value = ((GSData)value).BaseData;

			if (value == null)
				sb.Append("null");
			else if (value is string)
				WriteString(sb, (string)value);
			else if (value is bool)
				sb.Append((bool)value ? "true" : "false");
			else if (value is IDictionary<string, object>)
			{
				sb.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, pair.Key);
					sb.Append(':');
					Write(sb, pair.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else if (value is IConvertible)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else
				WriteString(sb, value.ToString());
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			sb.Append('"');
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		static object Read(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
				throw new FormatException("Unexpected end of JSON");
			char c = s[i];
			if (c == '{')
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == '}') { i++; return dict; }
				while (true)
				{
					SkipSpace(s, ref i);
					string key = ReadString(s, ref i);
					SkipSpace(s, ref i);
					Expect(s, ref i, ':');
					dict[key] = Read(s, ref i);
					SkipSpace(s, ref i);
					if (s[i] == '}') { i++; return dict; }
					Expect(s, ref i, ',');
				}
			}
			if (c == '[')
			{
				List<object> list = new List<object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == ']') { i++; return list; }
				while (true)
				{
					list.Add(Read(s, ref i));
					SkipSpace(s, ref i);
					if (s[i] == ']') { i++; return list; }
					Expect(s, ref i, ',');
				}
			}
			if (c == '"')
				return ReadString(s, ref i);
			if (Word(s, ref i, "true")) return true;
			if (Word(s, ref i, "false")) return false;
			if (Word(s, ref i, "null")) return null;

			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0)
				i++;
			string number = s.Substring(start, i - start);
			long whole;
			if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
				return whole;
			double real;
			if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				return real;
			throw new FormatException("Invalid JSON value at " + start);
		}

		static bool Word(string s, ref int i, string word)
		{
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0)
				return false;
			i += word.Length;
			return true;
		}

		static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c)
				throw new FormatException("Expected '" + c + "' at " + i);
			i++;
		}

		static string ReadString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder sb = new StringBuilder();
			while (s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				c = s[i++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
			i++;
			return sb.ToString();
		}
	}
}
