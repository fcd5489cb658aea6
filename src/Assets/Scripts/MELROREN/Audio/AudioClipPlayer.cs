/*
 * A disposable sound object whose Play runs one clip once and then destroys its own GameObject
 * after the clip's length, while PlayLooping repeats the clip until Stop destroys the object.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace MELROREN.Audio
{
    public class AudioClipPlayer : MonoBehaviour
    {
        [SerializeField]
        AudioSource source;

        public void Play(AudioClip clip, AudioMixerGroup mixerGroup)
        {
            source.loop = false;
            source.PlayOneShot(clip);
            source.outputAudioMixerGroup = mixerGroup;
            Destroy(gameObject, clip.length);
        }

        public void PlayLooping(AudioClip clip, AudioMixerGroup mixerGroup)
        {
            source.loop = true;
            source.clip = clip;
            source.Play();
            source.outputAudioMixerGroup = mixerGroup;
        }

        public void Stop()
        {
            Destroy(gameObject);
        }
    }
}
