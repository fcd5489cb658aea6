// Stand-in for the studio's own web service, the server MELROREN.Webservice.WebClient posts its forms to (it no longer exists):
// an in-process server at Url (this machine) that keeps what it is sent and answers from it. UnityEngine.WWW hands it the
// requests for its address.
//
// Test switches: `WebServiceServer.Instance = new WebServiceServer()` starts from an empty server; UserProps (by user key) and
// TrophiesDeltaWin/TrophiesDeltaLost can be set.
//
// Requests (form fields; every one carries `key`, the user key) and answers, which are this stand-in's choice:
// - player_data: the other fields are the player's data (GameStats): stored under the key. Answer: SUCCESS.
// - user_props: answer `name=value` lines: the key's UserProps, then the other players whose data was stored, as opponents:
//   totalOpponents, opponent[i].name (their key), .trophies (Trophies), .xp_level (Level), .battle_deck (BattleDeck),
//   .trophiesDeltaWin, .trophiesDeltaLost.
// - newsletter: `name`, `email`: the subscription is kept. Answer: SUCCESS.
// - crash_report: `log`, `stacktrace`, `crashing`: the report is kept. Answer: SUCCESS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelrorenWebService
{
	public class WebServiceServer
	{
		public const string Url = "http://localhost/webservice/";

		public static WebServiceServer Instance = new WebServiceServer();

		public int TrophiesDeltaWin = 10;
		public int TrophiesDeltaLost = 5;

		public readonly Dictionary<string, Dictionary<string, string>> PlayerData = new Dictionary<string, Dictionary<string, string>>();
		public readonly Dictionary<string, Dictionary<string, string>> UserProps = new Dictionary<string, Dictionary<string, string>>();
		public readonly List<KeyValuePair<string, string>> NewsletterSubscriptions = new List<KeyValuePair<string, string>>();
		public readonly List<Dictionary<string, string>> CrashReports = new List<Dictionary<string, string>>();

		/// <summary>Answers a request for <paramref name="path"/> (below Url), or null for an unknown one.</summary>
		internal string Receive(string path, Dictionary<string, string> form)
		{
			string key;
			form.TryGetValue("key", out key);
			switch (path)
			{
				case "player_data":
					PlayerData[key ?? ""] = form.Where(field => field.Key != "key").ToDictionary(field => field.Key, field => field.Value);
					return "SUCCESS";
				case "user_props":
					return Props(key ?? "");
				case "newsletter":
					NewsletterSubscriptions.Add(new KeyValuePair<string, string>(Field(form, "name"), Field(form, "email")));
					return "SUCCESS";
				case "crash_report":
					CrashReports.Add(new Dictionary<string, string>(form));
					return "SUCCESS";
				default:
					return null;
			}
		}

		string Props(string key)
		{
			StringBuilder props = new StringBuilder();
			Dictionary<string, string> own;
			if (UserProps.TryGetValue(key, out own))
				foreach (KeyValuePair<string, string> prop in own)
					props.Append(prop.Key).Append('=').Append(prop.Value).Append('\n');
			List<KeyValuePair<string, Dictionary<string, string>>> opponents = PlayerData.Where(p => p.Key != key).ToList();
			props.Append("totalOpponents=").Append(opponents.Count).Append('\n');
			for (int i = 0; i < opponents.Count; i++)
			{
				string prefix = "opponent[" + i + "].";
				props.Append(prefix).Append("name=").Append(opponents[i].Key).Append('\n');
				props.Append(prefix).Append("trophies=").Append(Field(opponents[i].Value, "Trophies")).Append('\n');
				props.Append(prefix).Append("xp_level=").Append(Field(opponents[i].Value, "Level")).Append('\n');
				props.Append(prefix).Append("battle_deck=").Append(Field(opponents[i].Value, "BattleDeck")).Append('\n');
				props.Append(prefix).Append("trophiesDeltaWin=").Append(TrophiesDeltaWin).Append('\n');
				props.Append(prefix).Append("trophiesDeltaLost=").Append(TrophiesDeltaLost).Append('\n');
			}
			return props.ToString();
		}

		static string Field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) ? value : "";
		}
	}
}
