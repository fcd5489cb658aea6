/*
 * Tests the splash component alone on a reset engine: its scene change has to wait for its
 * animation, and its sound has to obey the stored sound preference. Private fields are injected
 * through EngineHost.SetField in place of scene wiring.
 */
using MELROREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class SplashSparklingTests
	{
		public SplashSparklingTests()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void SplashHoldsTheIntroSceneUntilItsAnimationHasPlayed()
		{
			SplashSparkling splash = new GameObject("splash").AddComponent<SplashSparkling>();
			EngineHost.Frame(0.1f);
			EngineHost.Frame(5f);
			// Unity's overloaded equality reports destroyed objects as null, so this checks the
			// splash is still alive after five seconds.
			Assert.True(splash != null);

			splash.FinishedPlaying();
			EngineHost.Frame(0.1f);

			Assert.Equal("IntroVideo", SceneManager.GetActiveScene().name);
			// Once the animation reports it has finished, a frame is enough to load the intro
			// scene and destroy the splash.
			Assert.True(splash == null);
		}

		[Fact]
		public void SplashSoundPlaysUnlessTheSoundPreferenceIsOff()
		{
			var go = new GameObject("splash");
			SplashSparkling splash = go.AddComponent<SplashSparkling>();
			AudioSource source = go.AddComponent<AudioSource>();
			// The source starts disabled, so the preference alone decides whether it is enabled.
			source.enabled = false;
			EngineHost.SetField(splash, "audioSource", source);

			PlayerPrefs.SetInt("SoundOn", 0);
			splash.StartPlayingSound();
			Assert.False(source.enabled);
			PlayerPrefs.SetInt("SoundOn", 1);
			splash.StartPlayingSound();
			Assert.True(source.enabled);
		}
	}
}
