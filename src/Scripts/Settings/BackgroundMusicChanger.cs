/*
 * Swaps the background music to the configured clip for as long as this object lives. Start
 * remembers the current music and switches to the clip, and OnDestroy restores the remembered
 * music. Each step is skipped when no AudioPlayer is available.
 */
using MELROREN.Audio;
using UnityEngine;

namespace MELROREN.Settings
{
    public class BackgroundMusicChanger : MonoBehaviour
    {
        [SerializeField] private AudioPlayer.BackgroundClip clip;

        private AudioPlayer.BackgroundClip _originalClip;

        protected void Start()
        {
            if (!AudioPlayer.IsAvailable)
            {
                return;
            }

            _originalClip = AudioPlayer.Instance.CurrentBackgroundMusic;
            AudioPlayer.Instance.SetBackgroundMusic(clip);
        }

        protected void OnDestroy()
        {
            if (!AudioPlayer.IsAvailable)
            {
                return;
            }

            AudioPlayer.Instance.SetBackgroundMusic(_originalClip);
        }

    }
}
