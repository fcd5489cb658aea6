/*
 * Checks the three ActionRoutine helpers side by side on one bare component: each coroutine bumps
 * its own counter, and after every half-second frame the counts are compared as one array in the
 * order delayed, next frame, repeated.
 */
using System.Collections;
using Invoker;
using UnityEngine;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class ActionRoutineTests
	{
		class Runner : MonoBehaviour
		{
		}

		public ActionRoutineTests()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void ActionsRunAfterTheirDelayOnTheNextFrameAndRepeatUntilStopped()
		{
			Runner runner = new GameObject("runner").AddComponent<Runner>();
			int delayed = 0, nextFrame = 0, repeated = 0;
			runner.StartCoroutine(ActionRoutine.InvokeAction(() => delayed++, 1f));
			runner.StartCoroutine(ActionRoutine.InvokeActionNextFrame(() => nextFrame++));
			// Held in a variable because StopCoroutine must be given the same enumerator that
			// StartCoroutine got.
			IEnumerator repeating = ActionRoutine.InvokeActionRepeating(() => repeated++, 0.5f);
			runner.StartCoroutine(repeating);

			EngineHost.Frame(0.5f);
			Assert.Equal(new[] { 0, 1, 1 }, new[] { delayed, nextFrame, repeated });
			EngineHost.Frame(0.5f);
			Assert.Equal(new[] { 1, 1, 2 }, new[] { delayed, nextFrame, repeated });

			runner.StopCoroutine(repeating);
			EngineHost.Frame(0.5f);
			Assert.Equal(new[] { 1, 1, 2 }, new[] { delayed, nextFrame, repeated });
		}
	}
}
