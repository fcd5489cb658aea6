/*
 * Runs single effect components on bare GameObjects and checks their state frame by frame.
 * EngineHost.Reset runs before each test. SetField wires the serialized fields a prefab would
 * hold, and Frame advances time by the given seconds. Each assert therefore pins an effect's state
 * after a known elapsed time.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem.Animation;
using MELROREN;
using MELROREN.Battle;
using MELROREN.Effects;
using UnityEngine;
using UnityEngine.UI;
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
			// The object is kept inactive while its fields are set, so the component only starts
			// once it is configured.
			go.SetActive(false);
			ScaleElement scale = go.AddComponent<ScaleElement>();
			EngineHost.SetField(scale, "curve", AnimationCurve.Linear(0, 0, 1, 1));
			EngineHost.SetField(scale, "axis", Vector3.one);
			EngineHost.SetField(scale, "amount", 0.5f);
			go.SetActive(true);

			// With a linear curve, amount 0.5 and all axes, x scale is expected to be 1.25 after
			// 0.25 s and y scale 0.5 after 1 s in all.
			EngineHost.Frame(0.25f);
			Assert.Equal(1.25f, go.transform.localScale.x, 3);
			EngineHost.Frame(0.75f);
			Assert.Equal(0.5f, go.transform.localScale.y, 3);

			go.SetActive(false);
			// Disabling the object resets the scale to one on each axis.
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

			// The curve runs from 0 to 1 over 2 s, the offset is 4 on y and the start is x 10.
			// After 1 s the curve gives 0.5, so y is 2. At 2.5 s it has looped to 0.5 s, where the
			// curve gives 0.25, so y is 1. x stays at 10 throughout.
			EngineHost.Frame(1f);
			Assert.Equal(new Vector3(10, 2, 0), go.transform.localPosition);
			EngineHost.Frame(1.5f);
			Assert.Equal(new Vector3(10, 1, 0), go.transform.localPosition);
		}

		[Fact]
		public void MoveOverTimeMovesToItsTargetAndReportsArrival()
		{
			MoveOverTime mover = new GameObject("mover").AddComponent<MoveOverTime>();
			var arrivals = new List<Vector3>();
			mover.OnMoveCompletionEvent += (from, to, moved) => arrivals.Add(to);

			// Over a 2 s move the mover is halfway after 1 s and reports no arrival until it
			// reaches the target.
			mover.Move(new Vector3(0, 0, 0), new Vector3(10, 20, 0), 2f);
			EngineHost.Frame(1f);
			Assert.Equal(new Vector3(5, 10, 0), mover.transform.position);
			Assert.Empty(arrivals);
			EngineHost.Frame(1f);

			Assert.Equal(new Vector3(10, 20, 0), mover.transform.position);
			// The completion event fires once, with the target as its second argument.
			Assert.Equal(new[] { new Vector3(10, 20, 0) }, arrivals);
		}

		[Fact]
		public void CanvasGroupFaderFadesOutOnEnableThenInAndReportsEachEnd()
		{
			var go = new GameObject("fader");
			go.SetActive(false);
			CanvasGroupFader fader = go.AddComponent<CanvasGroupFader>();
			var ended = new List<string>();
			fader.FadeOutCompletedEvent += f => ended.Add("out");
			fader.FadeInCompletedEvent += f => ended.Add("in");

			// Enabling starts a fade out from alpha 1, expected to reach 0.5 after 0.5 s and 0
			// after 1 s.
			go.SetActive(true);
			Assert.Equal(1f, fader.CanvasGroup.alpha);
			EngineHost.Frame(0.5f);
			Assert.Equal(0.5f, fader.CanvasGroup.alpha, 3);
			EngineHost.Frame(0.5f);
			Assert.Equal(0f, fader.CanvasGroup.alpha);

			// A two-second fade in reaches 1 after two 1 s frames. The completion events arrive in
			// fade order, out then in.
			fader.FadeIn(2f);
			EngineHost.Frame(1f);
			EngineHost.Frame(1f);
			Assert.Equal(1f, fader.CanvasGroup.alpha);
			Assert.Equal(new[] { "out", "in" }, ended);
		}

		[Fact]
		public void HealthVignetShowsDamageAsOpacityAndHidesAfterFadingIn()
		{
			var fadeObject = new GameObject("vignet fade", typeof(RectTransform));
			CanvasGroupFader fader = fadeObject.AddComponent<CanvasGroupFader>();
			// Turned off so the fader does not start fading on its own when the vignet enables it.
			EngineHost.SetField(fader, "fadeOutOnEnable", false);
			RawImage image = fadeObject.AddComponent<RawImage>();
			HealthVignet vignet = new GameObject("vignet").AddComponent<HealthVignet>();
			EngineHost.SetField(vignet, "fadeAnimation", fader);
			EngineHost.SetField(vignet, "vignetImage", image);
			EngineHost.Frame(0.1f);
			// Before any damage, the fade object is hidden after the first frame.
			Assert.False(fadeObject.activeSelf);

			// 200 damage sets the image alpha to 0.5 and shows the fade object, which is hidden
			// again one second later.
			vignet.TakeDamage(200);

			Assert.Equal(0.5f, image.color.a);
			Assert.True(fadeObject.activeSelf);
			EngineHost.Frame(1f);
			Assert.False(fadeObject.activeSelf);
		}

		[Fact]
		public void AttackEffectStretchesTheSwooshToTheTargetAndRemovesItselfAfterItsLifetime()
		{
			var effect = new GameObject("attack");
			var swoosh = new GameObject("swoosh");
			var hit = new GameObject("hit");
			swoosh.transform.SetParent(effect.transform);
			hit.transform.SetParent(effect.transform);
			AttackEffectPresenter presenter = effect.AddComponent<AttackEffectPresenter>();
			SpriteRenderer sprite = swoosh.AddComponent<SpriteRenderer>();
			EngineHost.SetField(presenter, "swooshEffect", swoosh);
			EngineHost.SetField(presenter, "hitEffect", hit);
			EngineHost.SetField(presenter, "swooshSprite", sprite);
			EngineHost.SetField(presenter, "swooshDefaultLength", 2f);

			// From (1, 1) to (1, 7) is 6 units; against the default length of 2, the swoosh is
			// scaled 3 on y. The hit effect is placed at the target and the swoosh takes the given
			// colour.
			presenter.Play(new Vector3(1, 1, 0), new Vector3(1, 7, 0), Color.red);

			Assert.Equal(3f, swoosh.transform.localScale.y, 3);
			Assert.Equal(new Vector3(1, 7, 0), hit.transform.position);
			Assert.Equal(Color.red, sprite.color);
			// The object still exists at 3.9 s and is destroyed by 4 s. Unity's == treats a
			// destroyed object as equal to null.
			EngineHost.Frame(3.9f);
			Assert.True(effect != null);
			EngineHost.Frame(0.1f);
			Assert.True(effect == null);
		}

		[Fact]
		public void BattleCardAnimationCompletesAtOnceOnTriggerOrWhenItsSpawnedAnimationEnds()
		{
			var card = new GameObject("card");
			BattleCardAnimationHandler handler = card.AddComponent<BattleCardAnimationHandler>();
			var spawnPrefab = new GameObject("spawned hit");
			spawnPrefab.AddComponent<CardAnimationController>();
			EngineHost.SetField(handler, "animations", new[]
			{
				new BattleCardAnimationHandler.AnimationTypeEntry { animationKey = "Instant", animationType = BattleCardAnimationHandler.AnimationTypeEntry.AnimationType.InstantlyFinished },
				new BattleCardAnimationHandler.AnimationTypeEntry { animationKey = "Attack", animationType = BattleCardAnimationHandler.AnimationTypeEntry.AnimationType.SetTrigger },
				new BattleCardAnimationHandler.AnimationTypeEntry { animationKey = "Hit", animationType = BattleCardAnimationHandler.AnimationTypeEntry.AnimationType.SpawnObject, possibleObjects = new[] { spawnPrefab } }
			});
			var done = new List<string>();

			// Instant completes during the call, and an unknown key also completes at once; Attack
			// waits for the animation-ended trigger.
			handler.StartAnimation("Instant", () => done.Add("Instant"));
			handler.StartAnimation("Unknown", () => done.Add("Unknown"));
			handler.StartAnimation("Attack", () => done.Add("Attack"));
			Assert.Equal(new[] { "Instant", "Unknown" }, done);
			handler.OnAnimationEndedTrigger();
			Assert.Equal(new[] { "Instant", "Unknown", "Attack" }, done);

			// Hit spawns a copy of the prefab under the card. The copy's animation end fires the
			// callback, and the copy is gone from the card after the next frame.
			handler.StartAnimation("Hit", () => done.Add("Hit"));
			CardAnimationController spawned = card.transform.GetChild(0).GetComponent<CardAnimationController>();
			Assert.NotSame(spawnPrefab.GetComponent<CardAnimationController>(), spawned);
			spawned.OnAnimationEnded();
			Assert.Equal("Hit", done[3]);
			EngineHost.Frame(0.1f);
			Assert.Equal(0, card.transform.childCount);
		}
	}
}
