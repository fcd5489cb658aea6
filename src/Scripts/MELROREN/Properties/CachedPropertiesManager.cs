using System.Collections.Generic;

namespace MELROREN.Properties
{
	/// <summary>
	/// Properties read from a Java-style properties text: one <c>key=value</c> per line; blank lines and lines
	/// starting with '#' or '!' are skipped; key and value are trimmed.
	/// </summary>
	public class CachedPropertiesManager : BasePropertiesManager
	{
		private readonly string _text;
		private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

		public CachedPropertiesManager(string text)
		{
			_text = text;
		}

		public override IEnumerable<string> Keys
		{
			get { return _properties.Keys; }
		}

		/// <summary>Parses the text given at construction.</summary>
		public void Load()
		{
			_properties.Clear();
			foreach (var rawLine in _text.Split('\n')) {
				string line = rawLine.Trim();
				int separator = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || line[0] == '!' || separator < 0) {
					continue;
				}
				_properties[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
		}

		public override bool TryGetValue(string key, out string value)
		{
			return _properties.TryGetValue(key, out value);
		}
	}
}
