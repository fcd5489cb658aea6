/*
 * Passes preview-card callbacks to the linked collection view: finishing the use animation closes
 * the preview and refreshes presenters, while cancelling aborts the card use and plays a click
 * sound.
 */
using MELROREN.Audio;
using UnityEngine;

namespace MELROREN.UI
{
    public class PreviewCard : MonoBehaviour
    {
        [SerializeField]
        private BaseCardCollectionViewController collectionView;

        public void OnUseAnimationFinish()
        {
            collectionView.TurnOffPreview();
            collectionView.UpdatePresentersAfterSwitch();
        }

        public void OnCancelClicked()
        {
            collectionView.CancelUseCard();
            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ButtonClick);
        }
    }
}
