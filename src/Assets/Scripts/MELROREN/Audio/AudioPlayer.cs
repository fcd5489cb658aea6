/*
 * Central sound service for the game. Effects are spawned as separate AudioClipPlayer objects from
 * a prefab, looked up by the Clip enum in an inspector-filled dictionary, and are skipped while
 * the game preferences have sound off. Looping effects are kept per clip in start order, so each
 * StopLooping ends the newest one. Background music plays on AudioSource components added to this
 * object. A change of music fades the old source out and destroys it while a new source fades in,
 * and the settings listener is pointed at the newest source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Settings;
using MELROREN.Utilities;
using UnityEngine;
using UnityEngine.Audio;
using Invoker;

namespace MELROREN.Audio
{
    /// <summary>
    /// Guarantees the AudioSettingListener that Awake fetches and SetBackgroundMusic writes to is
    /// always present.
    /// </summary>
    [RequireComponent(typeof(AudioSettingListener))]
    public sealed class AudioPlayer : MonoBehaviourSingleton<AudioPlayer>
    {
        [System.Serializable]
        public class PlayableAudioClip
        {
            [SerializeField]
            AudioClip clip;
            [SerializeField]
            AudioMixerGroup mixerGroup;

            public AudioClip Clip { get { return clip; } }
            public AudioMixerGroup MixerGroup { get { return mixerGroup; } }
        }

        public enum Clip
        {
            ButtonClick,
            ScreenOpens,
            ScreenCloses,
            ClickNotAllowed,
            ViewSwipe,
            CardMoved,
            CardUpgraded,
            CoinsAdded,
            DiamondsAdded,
            PlayerLevelUp,
            TutorialStart,
            UnlockCardPack,
            CardPackViewIntro,
            ArenaUnlocked,
            ClickedOnLockedArena,
            BattleStarted,
            BattleCountDownPling,
            CardAttack,
            CardIsHit,
            PlayerIsHit,
            ShieldUsed,
            HealUsed,
            ResurrectUsed,
            ReviveUsed,
            Victory,
            Defeat,
            ClickedBattleButton,
            Energize,
            Drain,
            BattleCountDownHighPling,
            NumberChangePling
        }

        /// <summary>
        /// Serializable dictionary subclasses let the inspector fill the mappings; enum values left
        /// without an entry are logged as errors when requested.
        /// </summary>
        [System.Serializable]
        class Clips : SerializedDictionaryBase<Clip, AudioPlayer.PlayableAudioClip> { }

        public enum BackgroundClip
        {
            Regular,
            Battle
        }

        [System.Serializable]
        class BackgroundClips : SerializedDictionaryBase<BackgroundClip, AudioPlayer.PlayableAudioClip> { }

        [SerializeField]
        BackgroundClip defaultBackgroundClip;

        [SerializeField]
        float crossFadeDuration;
        [SerializeField]
        AudioClipPlayer clipPlayerPrefab;
        [SerializeField]
        BackgroundClips backgroundClips;
        [SerializeField]
        Clips clips;

        private AudioSource _backgroundSource;
        private AudioSettingListener _audioSettingsListener;

        private Dictionary<Clip, List<AudioClipPlayer>> _loopingSounds = new Dictionary<Clip, List<AudioClipPlayer>>();

        public BackgroundClip CurrentBackgroundMusic { get; private set; }

        /// <summary>
        /// Does nothing when no instance exists, so UI scripts can call it without checking. A
        /// delay of zero, or one within float tolerance of zero, plays immediately; any other delay
        /// goes through a coroutine.
        /// </summary>
        public static void PlayIfAvailable(Clip clip, float delay = 0f)
        {
            if (MonoBehaviourSingleton<AudioPlayer>.IsAvailable)
            {
                if (Mathf.Approximately(delay, 0f))
                {
                    MonoBehaviourSingleton<AudioPlayer>.Instance.Play(clip);
                }
                else
                {
                    MonoBehaviourSingleton<AudioPlayer>.Instance.PlayAfterDelay(clip, delay);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _audioSettingsListener = GetComponent<AudioSettingListener>();
        }

        /// <summary>
        /// Default music starts in Start, after Awake has fetched the settings listener that
        /// SetBackgroundMusic assigns.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SetBackgroundMusic(defaultBackgroundClip);
        }

        public void Play(Clip clip)
        {
            if (!clips.ContainsKey(clip))
            {
                Debug.LogErrorFormat("'{0}' has no corresponding AudioClip asset in 'clips'.", clip);
                return;
            }

            // Checked after the lookup, so a missing asset is still logged with sound off; with
            // sound off, nothing is instantiated.
            if (!RootController.Instance.GamePreferences.SoundOn)
            {
                return;
            }

            // A fresh player is made per call, so overlapping calls sound together and each
            // destroys itself when its clip ends.
            var go = Instantiate(clipPlayerPrefab.gameObject);
            var player = go.GetComponent<AudioClipPlayer>();
            var playableClip = clips[clip];
            player.Play(playableClip.Clip, playableClip.MixerGroup);
        }

        public void PlayAfterDelay(Clip clip, float delay)
        {
            StartCoroutine(CoPlayAfterDelay(clip, delay));
        }

        /// <summary>
        /// A duration of zero or below, such as the default -1, loops until StopLooping is called;
        /// a positive duration schedules one StopLooping after that many seconds.
        /// </summary>
        public void StartLooping(Clip clip, float duration = -1f)
        {
            if (!clips.ContainsKey(clip))
            {
                Debug.LogErrorFormat("'{0}' has no corresponding AudioClip asset in 'clips'.", clip);
                return;
            }

            if (!RootController.Instance.GamePreferences.SoundOn)
            {
                return;
            }

            var go = Instantiate(clipPlayerPrefab.gameObject);
            var player = go.GetComponent<AudioClipPlayer>();
            
            // Several loops of one clip can run at once, kept in start order so StopLooping
            // removes the most recent.
            if (_loopingSounds.ContainsKey(clip))
            {
                _loopingSounds[clip].Add(player);
            }
            else
            {
                _loopingSounds[clip] = new List<AudioClipPlayer>() { player };
            }
            
            var playableClip = clips[clip];
            player.PlayLooping(playableClip.Clip, playableClip.MixerGroup);

            // The timed stop ends whichever loop of this clip is newest when it fires, which is
            // this one only if no other loop of the clip started in between.
            if (duration > 0f)
            {
                StartCoroutine(ActionRoutine.InvokeAction(() =>
                {
                    StopLooping(clip);
                }, duration));
            }
        }

        /// <summary>
        /// Unknown clips are ignored. For example, after two StartLooping(CardAttack) calls, the
        /// first StopLooping stops the second player, and the entry leaves the dictionary only
        /// after the second StopLooping.
        /// </summary>
        public void StopLooping(Clip clip)
        {
            if (_loopingSounds.ContainsKey(clip))
            {
                var sounds = _loopingSounds[clip];
                var index = sounds.Count - 1;
                var player = sounds[index];
                player.Stop();
                sounds.RemoveAt(index);

                if (sounds.Count == 0)
                {
                    _loopingSounds.Remove(clip);
                }
            }
        }

        /// <summary>
        /// A missing asset logs and returns, leaving the current music and CurrentBackgroundMusic
        /// unchanged.
        /// </summary>
        public void SetBackgroundMusic(BackgroundClip music)
        {
            if (!backgroundClips.ContainsKey(music))
            {
                Debug.LogErrorFormat("'{0}' has no corresponding AudioClip asset in 'backgroundMusicClips'.", music);
                return;
            }

            // The old source is never reused: it fades out and is then destroyed, so two
            // AudioSource components coexist for crossFadeDuration. Requesting the music that is
            // already playing restarts it with a crossfade.
            if (_backgroundSource != null)
                StartCoroutine(FadeOutSourceAndDestroy(_backgroundSource, crossFadeDuration));

            CurrentBackgroundMusic = music;

            var playableClip = backgroundClips[music];
            _backgroundSource = gameObject.AddComponent<AudioSource>();
            _backgroundSource.clip = playableClip.Clip;
            _backgroundSource.outputAudioMixerGroup = playableClip.MixerGroup;
            _backgroundSource.loop = true;
            // The listener is given the new source, so audio settings apply to it and not to the
            // one fading out.
            _audioSettingsListener.Clip = _backgroundSource;

            if (_backgroundSource.enabled)
            {
                _backgroundSource.Play();
            }

            // StartCoroutine runs FadeInSource up to its first yield immediately, so the volume
            // drops to 0 in this same frame, before anything is heard at full volume.
            StartCoroutine(FadeInSource(_backgroundSource, crossFadeDuration));
        }

        /// <summary>
        /// Progress is measured by UTC wall-clock time, so Time.timeScale does not affect the fade.
        /// With seconds = 2, volume is 0.25 after 0.5 s. When seconds is 0 or less, the loop is
        /// skipped and volume jumps straight to 1.
        /// </summary>
        IEnumerator FadeInSource(AudioSource source, float seconds)
        {
            var startTime = System.DateTime.UtcNow;
            var diff = System.TimeSpan.Zero;

            while (diff.TotalSeconds < seconds)
            {
                source.volume = (float)diff.TotalSeconds / seconds;

                yield return null;

                diff = System.DateTime.UtcNow - startTime;
            }

            source.volume = 1.0f;
        }

        /// <summary>
        /// Mirrors the fade-in: with seconds = 2, volume is 0.25 after 1.5 s. Only the AudioSource
        /// component is destroyed; this GameObject remains.
        /// </summary>
        IEnumerator FadeOutSourceAndDestroy(AudioSource source, float seconds)
        {
            var startTime = System.DateTime.UtcNow;
            var diff = System.TimeSpan.Zero;

            while (diff.TotalSeconds < seconds)
            {
                source.volume = 1.0f - (float)diff.TotalSeconds / seconds;

                yield return null;

                diff = System.DateTime.UtcNow - startTime;
            }

            source.volume = 0.0f;
            Destroy(source);
        }

        /// <summary>
        /// WaitForSeconds follows Time.timeScale, and the sound-on check happens when Play runs
        /// after the wait, not when the sound is scheduled.
        /// </summary>
        IEnumerator CoPlayAfterDelay(Clip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            Play(clip);
        }
    }
}
