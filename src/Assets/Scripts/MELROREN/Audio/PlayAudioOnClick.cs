/*
 * Plays the configured clip on every pointer click on this object, with no interactability check,
 * when an AudioPlayer instance exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MELROREN.Audio
{
    public class PlayAudioOnClick : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        AudioPlayer.Clip clip;

        public void OnPointerClick(PointerEventData eventData)
        {
            AudioPlayer.PlayIfAvailable(clip);
        }
    }
}
