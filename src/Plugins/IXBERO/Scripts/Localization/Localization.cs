using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

namespace IXBERO.Localization
{
	/// <summary>
	/// Builds texts that are translated when shown. Translations are read from a "key=value" table per culture,
	/// Resources/Localization/&lt;culture&gt;; a key without a translation translates to itself.
	/// </summary>
	public static class Localization
	{
		private const string DefaultCultureName = "en";

		/// <summary>
		/// A text that is only translated when it is shown, so it follows the current culture.
		/// </summary>
		public class RawString
		{
			private readonly Func<string> _translate;

			public RawString (Func<string> translate)
			{
				_translate = translate;
			}

			public string Translate ()
			{
				return _translate ();
			}

			public static implicit operator string (RawString rawString)
			{
				return rawString == null ? null : rawString.Translate ();
			}

			public static implicit operator RawString (string text)
			{
				return text == null ? null : Literal (text);
			}
		}

		/// <summary>
		/// A culture with its table of translations.
		/// </summary>
		public class Culture
		{
			private readonly Dictionary<string, string> _translations = new Dictionary<string, string> ();

			public CultureInfo Info { get; private set; }

			public Culture (string name)
			{
				Info = CultureInfo.GetCultureInfo (name);

				var table = Resources.Load<TextAsset> ("Localization/" + name);
				if (table == null) {
					return;
				}

				foreach (var line in table.text.Split ('\n')) {
					var separator = line.IndexOf ('=');
					if (separator > 0 && !line.StartsWith ("#")) {
						_translations[line.Substring (0, separator).Trim ()] = line.Substring (separator + 1).TrimEnd ('\r').Replace ("\\n", "\n");
					}
				}
			}

			public string Translate (string key)
			{
				string translation;
				return _translations.TryGetValue (key, out translation) ? translation : key;
			}
		}

		private static Culture _currentCulture;

		public static event Action<Culture> CurrentCultureChangedEvent;

		public static Culture CurrentCulture {
			get {
				if (_currentCulture == null) {
					_currentCulture = new Culture (DefaultCultureName);
				}
				return _currentCulture;
			}
			set {
				_currentCulture = value;
				if (CurrentCultureChangedEvent != null) {
					CurrentCultureChangedEvent (value);
				}
			}
		}

		public static RawString Key (this string key)
		{
			return new RawString (() => CurrentCulture.Translate (key));
		}

		/// <summary>
		/// The table holds the forms of a plural key as "one|other".
		/// </summary>
		public static RawString PluralKey (string key, long count)
		{
			return new RawString (() => {
				var forms = CurrentCulture.Translate (key).Split ('|');
				return count == 1 ? forms[0] : forms[forms.Length - 1];
			});
		}

		public static RawString Literal (string text)
		{
			return new RawString (() => text);
		}

		public static RawString Integer (long value)
		{
			return new RawString (() => value.ToString ("N0", CurrentCulture.Info));
		}

		public static RawString Float (float value, int decimals)
		{
			return new RawString (() => value.ToString ("N" + decimals, CurrentCulture.Info));
		}

		public static RawString TimeSpan (System.TimeSpan timeSpan)
		{
			return new RawString (() => string.Format ("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds));
		}

		public static RawString ShortDateTime (DateTime dateTime)
		{
			return new RawString (() => dateTime.ToString ("g", CurrentCulture.Info));
		}

		public static RawString LongDateTime (DateTime dateTime)
		{
			return new RawString (() => dateTime.ToString ("f", CurrentCulture.Info));
		}

		public static RawString Format (this RawString format, params RawString[] args)
		{
			return new RawString (() => string.Format (CurrentCulture.Info, format.Translate (),
				(args ?? new RawString[0]).Select (arg => (object)(arg == null ? null : arg.Translate ())).ToArray ()));
		}

		public static RawString Format (string format, params RawString[] args)
		{
			return Format (Literal (format), args);
		}

		public static RawString Colored (Color color, RawString text)
		{
			return new RawString (() => string.Format ("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>",
				Mathf.RoundToInt (color.r * 255), Mathf.RoundToInt (color.g * 255), Mathf.RoundToInt (color.b * 255), Mathf.RoundToInt (color.a * 255),
				text.Translate ()));
		}

		public static RawString Tagged (string link, RawString text)
		{
			return new RawString (() => string.Format ("<link=\"{0}\">{1}</link>", link, text.Translate ()));
		}

		public static RawString Underlined (RawString text)
		{
			return new RawString (() => "<u>" + text.Translate () + "</u>");
		}

		public static RawString FirstCharToUpper (RawString text)
		{
			return new RawString (() => {
				var translation = text.Translate ();
				return translation.Length == 0 ? translation : char.ToUpper (translation[0], CurrentCulture.Info) + translation.Substring (1);
			});
		}

		/// <summary>
		/// Shows the text through the TextLocalizer of the TextMeshPro's GameObject. With localizeOnSetter the translation is written
		/// at once, also while the TextLocalizer is not yet awake; forceUpdate rebuilds the mesh; sizing (adaptSizeFirst) is left to
		/// the renderer.
		/// </summary>
		public static void SetOriginalText (this TextMeshProUGUI text, RawString originalText, bool adaptSizeFirst = false, bool forceUpdate = false, bool localizeOnSetter = false)
		{
			TextLocalizer.SetOriginalText (text, originalText);

			if (localizeOnSetter && originalText != null) {
				text.text = originalText.Translate ();
			}

			if (forceUpdate) {
				text.ForceMeshUpdate ();
			}
		}
	}
}
