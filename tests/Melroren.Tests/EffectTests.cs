using System.Collections.Generic;
using IXBERO.AlertSystem.Animation;
using MELROREN;
using MELROREN.Effects;
using UnityEngine;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class EffectTests
	{
		public EffectTests()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void ScaleElementPulsesAlongItsCurveAndRestoresTheScaleWhenDisabled()
		{
			var go = new GameObject("pulse");
			go.SetActive(false);
			ScaleElement scale = go.AddComponent<ScaleElement>();
			EngineHost.SetField(scale, "curve", AnimationCurve.Linear(0, 0, 1, 1));
			EngineHost.SetField(scale, "axis", Vector3.one);
			EngineHost.SetField(scale, "amount", 0.5f);
			go.SetActive(true);

			EngineHost.Frame(0.25f);
			Assert.Equal(1.25f, go.transform.localScale.x, 3);
			EngineHost.Frame(0.75f);
			Assert.Equal(0.5f, go.transform.localScale.y, 3);

			go.SetActive(false);
			Assert.Equal(Vector3.one, go.transform.localScale);
		}

		[Fact]
		public void HoverAnimationOffsetsFromWhereItStartedAndLoopsOverTheCurve()
		{
			var go = new GameObject("hover");
			go.transform.localPosition = new Vector3(10, 0, 0);
			HoverAnimation hover = go.AddComponent<HoverAnimation>();
			EngineHost.SetField(hover, "curve", AnimationCurve.Linear(0, 0, 2, 1));
			EngineHost.SetField(hover, "hoverOffset", new Vector3(0, 4, 0));

			EngineHost.Frame(1f);
			Assert.Equal(new Vector3(10, 2, 0), go.transform.localPosition);
			EngineHost.Frame(1.5f);
			Assert.Equal(new Vector3(10, 1, 0), go.transform.localPosition);
		}

		[Fact]
		public void CardAnimationEndReportsAndDestroysTheCardAtTheEndOfTheFrame()
		{
			var go = new GameObject("card animation");
			CardAnimationController controller = go.AddComponent<CardAnimationController>();
			var ended = new List<CardAnimationController>();
			controller.OnAnimationEndedEvent += ended.Add;

			controller.OnAnimationEnded();

			Assert.Equal(new[] { controller }, ended);
			Assert.True(go != null);
			EngineHost.Frame(0.1f);
			Assert.True(go == null);
		}
	}
}
