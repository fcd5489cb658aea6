// Stand-in for the GameSparks SDK's connection (GS): it is available once a DefaultPlatform has started and the stand-in
// server (GSServer) is online, sends each request to that server and hands its answer to the request's callback on the
// platform's next Update, as the SDK does; it keeps the signed-in player. As the
// SDK does, it remembers the signed-in player on the device (in the data folder) and signs them in again when it connects in
// a new run of the app; Reset forgets them.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GameSparks.Core
{
	public class GSPlatform
	{
		public string UserId { get; set; }
		public string DeviceId { get; set; }
	}

	public static class GS
	{
		public static event Action<bool> GameSparksAvailable;
		public static event Action<string> GameSparksAuthenticated;

		public static bool Available { get; private set; }

		public static bool Authenticated { get; private set; }

		public static GSPlatform GSPlatform { get; } = new GSPlatform();

		static string SessionFile
		{
			get { return Path.Combine(Application.persistentDataPath, "gamesparks.authtoken"); }
		}

		/// <summary>Signs out and disconnects; the running DefaultPlatform connects again on its next frame.</summary>
		public static void Reset()
		{
			Available = false;
			Authenticated = false;
			GSPlatform.UserId = null;
			File.Delete(SessionFile);
			Answers.Clear();
		}

		internal static void Connect()
		{
			if (Available || !GSServer.Instance.Online)
				return;
			string userId = File.Exists(SessionFile) ? File.ReadAllText(SessionFile) : null;
			bool resumed = !Authenticated && GSServer.Instance.Players.Exists(p => p.UserId == userId);
			if (resumed)
			{
				GSPlatform.UserId = userId;
				Authenticated = true;
			}
			Available = true;
			if (GameSparksAvailable != null)
				GameSparksAvailable(true);
			if (resumed && GameSparksAuthenticated != null)
				GameSparksAuthenticated(userId);
		}

		// Answers that came in, handed to their callbacks on the platform's next Update (as the SDK does on the main thread).
		static readonly Queue<Action> Answers = new Queue<Action>();

		internal static void Send(GSRequestData request, Action<GSObject> callback)
		{
			string reply = Available ? GSServer.Instance.Receive(request.JSON, Authenticated ? GSPlatform.UserId : null) : GSServer.Timeout;
			Answers.Enqueue(() => callback(Receive(reply)));
		}

		internal static void DeliverAnswers()
		{
			for (int count = Answers.Count; count > 0; count--)
				Answers.Dequeue()();
		}

		static GSObject Receive(string reply)
		{
			GSObject response = new GSObject((IDictionary<string, object>)GSJson.From(reply));
			string responseClass = response.GetString("@class");
			if (!response.ContainsKey("error") && (responseClass == ".AuthenticationResponse" || responseClass == ".RegistrationResponse"))
			{
				GSPlatform.UserId = response.GetString("userId");
				Authenticated = true;
				File.WriteAllText(SessionFile, GSPlatform.UserId);
				if (GameSparksAuthenticated != null)
					GameSparksAuthenticated(GSPlatform.UserId);
			}
			return response;
		}
	}
}
