/*
 * Checks that Logger messages reach Unity's log callback only while LogToUnityEnabled is set, so
 * the earlier error never arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Logger = MELROREN.Logger;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class LoggerTests
	{
		[Fact]
		public void MessagesReachUnitysLogOnlyWhenLoggingToUnityIsEnabled()
		{
			var received = new List<string>();
			Application.LogCallback record = (condition, stackTrace, type) => received.Add(type + " " + condition);
			Application.logMessageReceived += record;
			try
			{
				Logger.Error("hidden");
				Logger.LogToUnityEnabled = true;
				Logger.Warning("shown");
			}
			finally
			{
				// Reset in finally, so a throw inside the block cannot leave logging on, or the
				// handler attached, for the collection's other tests.
				Logger.LogToUnityEnabled = false;
				Application.logMessageReceived -= record;
			}

			Assert.Equal(new[] { "Warning shown" }, received);
		}
	}
}
