using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melroren.Tests
{
	/// <summary>The exceptions the engine logs (thrown in a message or a coroutine) until it is disposed.</summary>
	public sealed class LoggedExceptions : IDisposable
	{
		public readonly List<string> Messages = new List<string>();

		/// <summary>
		/// The handler sits on a static event, so an instance that is never disposed keeps
		/// recording.
		/// </summary>
		public LoggedExceptions()
		{
			Application.logMessageReceived += OnLog;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			// Only exceptions are recorded; errors, warnings and plain logs are ignored.
			if (type == LogType.Exception)
				Messages.Add(condition + "\n" + stackTrace);
		}
	}
}
