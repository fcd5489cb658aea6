// Stands in for Unity's UnityEngine.Audio.AudioMixerGroup (an asset reference only).
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
