using System;
using System.Collections.Generic;
using System.Text;

namespace MELROREN.Utilities
{
	public static class Parser
	{
		/// <summary>
		/// Splits a line of comma-separated values. Values are trimmed; a value in double quotes may hold commas
		/// (a doubled quote stands for one quote). Empty values are kept only if <paramref name="includeEmpty"/>.
		/// </summary>
		public static IEnumerable<string> ParseCSV(string csv, bool includeEmpty)
		{
			var result = new List<string>();
			if (csv == null) return result;

			var value = new StringBuilder();
			bool quoted = false, wasQuoted = false;
			for (int i = 0; i <= csv.Length; i++) {
				char c = i < csv.Length ? csv[i] : ',';
				if (i == csv.Length) quoted = false;
				if (quoted) {
					if (c != '"') {
						value.Append(c);
					}
					else if (i + 1 < csv.Length && csv[i + 1] == '"') {
						value.Append('"');
						i++;
					}
					else {
						quoted = false;
					}
				}
				else if (c == '"') {
					quoted = wasQuoted = true;
					value.Length = 0;
				}
				else if (c == ',') {
					string item = wasQuoted ? value.ToString() : value.ToString().Trim();
					if (includeEmpty || item.Length > 0) result.Add(item);
					value.Length = 0;
					wasQuoted = false;
				}
				else if (!wasQuoted) {
					value.Append(c);
				}
			}
			return result;
		}

		/// <summary>Parses the name (any case) or number of a value of the enum <typeparamref name="T"/>.</summary>
		public static bool EnumParse<T>(string value, out T result) where T : struct
		{
			return Enum.TryParse(value == null ? null : value.Trim(), true, out result);
		}
	}
}
