using System;
using IXBERO.Localization;
using MELROREN.CardPacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// One card pack slot: empty, or the pack it holds with its opening time, the time left while it unlocks, or "open"
    /// once it is unlocked.
    /// </summary>
    public class CardPackSlotPresenter : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] GameObject emptyRoot;
        [SerializeField] GameObject packRoot;
        [SerializeField] Image packImage;
        [SerializeField] TextMeshProUGUI timerText;
        [SerializeField] CardPackImages cardPackImages;

        public void Init(Action onClick)
        {
            button.onClick.AddListener(() => onClick());
        }

        public void SetPromise(CardPackPromise promise)
        {
            emptyRoot.SetActive(promise == null);
            packRoot.SetActive(promise != null);
            if (promise == null)
            {
                return;
            }

            packImage.sprite = cardPackImages.GetSmallSprite(promise.Type);
            if (promise.IsAvailable)
            {
                timerText.SetOriginalText(Localization.Key("open"));
            }
            else
            {
                timerText.SetOriginalText(Localization.TimeSpan(promise.IsUnlocking ? promise.TimeLeft : promise.Properties.OpeningTime));
            }
        }
    }
}
