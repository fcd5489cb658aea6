/*
 * Enables or disables an AudioSource to match the music or sound-effect preference. It reapplies
 * the setting at Start, whenever Clip is assigned, and when preferences report a MusicOn or
 * SoundOn change. Start subscribes to the change event and OnDestroy unsubscribes.
 */
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN.Settings
{ 	
	public class AudioSettingListener : MonoBehaviour 
	{
		[SerializeField] private AudioSource clip;
		[SerializeField] private AudioSetting setting;

		public AudioSource Clip
		{
			get { return clip; }
			set
			{
				clip = value;
				UpdateValue();
			}
		}
		
		private void Start()
		{
			UpdateValue();
			RootController.Instance.GamePreferences.PreferenceChangedEvent +=
				OnPreferenceChanged;
		}

		private void OnDestroy()
		{
			RootController.Instance.GamePreferences.PreferenceChangedEvent -=
				OnPreferenceChanged;
		}

		private void OnPreferenceChanged(string key)
		{
			// Other preference keys leave the source untouched.
			if (key == "MusicOn" || key == "SoundOn")
			{
				UpdateValue();
			}
		}

		private void UpdateValue()
		{
			// With no source assigned, nothing is changed.
			if (clip != null)
			{
				clip.enabled = setting == AudioSetting.Music ? RootController.Instance.GamePreferences.MusicOn : RootController.Instance.GamePreferences.SoundOn;
			}
		}

		private enum AudioSetting
		{
			Music,
			SoundFX
		}
	}
}
