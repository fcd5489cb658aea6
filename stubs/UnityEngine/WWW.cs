// Stands in for Unity's WWW and WWWForm: there is no network; a form posted to the address of the studio's web service stand-in
// (MelrorenWebService.WebServiceServer.Url) is answered by it at once, any other request fails as without a connection.
using System.Collections.Generic;
using MelrorenWebService;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value)
		{
			fields[fieldName] = value;
		}
	}

	public class WWW : CustomYieldInstruction
	{
		public WWW(string url, WWWForm form)
		{
			string answer = null;
			if (url.StartsWith(WebServiceServer.Url))
			{
				answer = WebServiceServer.Instance.Receive(url.Substring(WebServiceServer.Url.Length), form.fields);
				error = answer == null ? "404 Not Found" : null;
			}
			else
			{
				error = "Cannot resolve destination host";
			}
			text = answer ?? "";
		}

		public string text { get; private set; }

		public string error { get; private set; }

		public override bool keepWaiting
		{
			get { return false; }
		}
	}
}
