/*
 * Checks AudioPlayer against the sound and music preferences. The test builds the player by hand
 * with one clip in each of its two clip tables, then counts the clip players spawned and watches
 * the music source as the preferences change.
 */
using System;
using System.Collections;
using System.Reflection;
using MELROREN.Audio;
using MELROREN.Controller;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class AudioTests
	{
		public AudioTests()
		{
			TestGame.NewDevice();
		}

		// One of AudioPlayer's clip tables, as the inspector fills it.
		static IDictionary ClipTable(string tableName, object key, AudioClip clip)
		{
			var playable = new AudioPlayer.PlayableAudioClip();
			typeof(AudioPlayer.PlayableAudioClip).GetField("clip", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(playable, clip);
			// The table type is looked up by name among AudioPlayer's non-public nested types and
			// must be creatable without arguments; its one entry maps the key to a
			// PlayableAudioClip whose private clip field is set.
			var table = (IDictionary)Activator.CreateInstance(typeof(AudioPlayer).GetNestedType(tableName, BindingFlags.NonPublic));
			table.Add(key, playable);
			return table;
		}

		[Fact]
		public void AudioPlayerPlaysEffectsWhileSoundIsOnAndItsMusicFollowsMusicOn()
		{
			TestGame.Start();
			GamePreferences preferences = RootController.Instance.GamePreferences;
			preferences.SoundOn = preferences.MusicOn = true;
			var clip = new AudioClip();
			var clipPlayer = new GameObject("clip player").AddComponent<AudioClipPlayer>();
			EngineHost.SetField(clipPlayer, "source", clipPlayer.gameObject.AddComponent<AudioSource>());
			var audio = new GameObject("audio");
			// Kept inactive while its fields are set, so the player wakes only once they are
			// filled.
			audio.SetActive(false);
			AudioPlayer player = audio.AddComponent<AudioPlayer>();
			EngineHost.SetField(player, "clipPlayerPrefab", clipPlayer);
			EngineHost.SetField(player, "clips", ClipTable("Clips", AudioPlayer.Clip.CoinsAdded, clip));
			EngineHost.SetField(player, "backgroundClips", ClipTable("BackgroundClips", AudioPlayer.BackgroundClip.Regular, clip));
			audio.SetActive(true);
			EngineHost.Frame(0.1f);

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CoinsAdded);
			preferences.SoundOn = false;
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CoinsAdded);
			// Two: the prefab clip player itself, plus the one spawned by the first call; the call
			// made with sound off spawns none.
			Assert.Equal(2, Object.FindObjectsOfType<AudioClipPlayer>().Length);

			AudioSource music = audio.GetComponent<AudioSource>();
			Assert.Same(clip, music.clip);
			Assert.True(music.enabled);
			preferences.MusicOn = false;
			// No frame runs between the preference change and this check.
			Assert.False(music.enabled);
		}
	}
}
