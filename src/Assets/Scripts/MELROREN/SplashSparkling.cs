/*
 * Starts loading the IntroVideo scene when the splash begins but holds its activation until
 * FinishedPlaying is called, and plays the splash audio only if the stored sound setting allows
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELROREN
{
    public class SplashSparkling : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;

        AsyncOperation _loadingScreen = null;

        protected virtual void Start()
        {
            _loadingScreen = SceneManager.LoadSceneAsync("IntroVideo");
            _loadingScreen.allowSceneActivation = false;
        }

        public void FinishedPlaying()
        {
            _loadingScreen.allowSceneActivation = true;
        }
        public void StartPlayingSound()
        {
            if (SoundOn){
                audioSource.enabled = true;
            }
        }

        private static  bool SoundOn
        {
            // A missing SoundOn key counts as sound on.
            get { return !PlayerPrefs.HasKey("SoundOn") || PlayerPrefs.GetInt("SoundOn") == 1; }
        }
    }
}
