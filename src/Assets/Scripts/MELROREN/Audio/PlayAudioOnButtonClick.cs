/*
 * Gives a Button two sounds. The normal clip comes through the button's onClick event, which Unity
 * raises only for an interactable button. The pointer-click handler plays the not-allowed clip
 * when the button is not interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MELROREN.Audio
{
    [RequireComponent(typeof(Button))]
    public class PlayAudioOnButtonClick : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        AudioPlayer.Clip clip;
        [SerializeField]
        AudioPlayer.Clip notInteractableClip = AudioPlayer.Clip.ClickNotAllowed;

        Button _button;

        protected void Awake()
        {
            _button = GetComponent<Button>();

            if (_button == null)
            {
                Debug.LogErrorFormat("{0} doesn't have a Button component attached!", gameObject.name);
            }
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so toggling the object never
        /// registers it twice.
        /// </summary>
        protected void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        protected void OnDisable()
        {
            _button.onClick.RemoveListener(OnButtonClick);
        }

        void OnButtonClick()
        {
            AudioPlayer.PlayIfAvailable(clip);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_button.interactable)
            {
                AudioPlayer.PlayIfAvailable(notInteractableClip);
            }
        }
    }
}
