/*
 * Shows a card reward as a card back picked by rarity plus a localized amount label, and exposes
 * the image, tweener, move track and amount text for other code to drive.
 */
using MELROREN.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class CardRewardPromisePresenter : MonoBehaviour
    {
        [SerializeField] CardFrameImages cardFrameImages;

        [SerializeField] Image cardImage;
        public Image CardImage { get { return cardImage; } }

        [SerializeField, Header("Animation")] Tweener cardTweener;
        public Tweener Tweener { get { return cardTweener; } }

        [SerializeField] TransformToTargetTweenerTrack cardMoveTrack;
        public TransformToTargetTweenerTrack MoveTrack { get { return cardMoveTrack; } }

        [SerializeField] CanvasGroup canvasGroup;

        [SerializeField] TMPro.TextMeshProUGUI cardAmountText;
        public GameObject AmountTextObject { get { return cardAmountText.gameObject; } }

        MELROREN.Model.CardReward _reward;
        public MELROREN.Model.CardReward Reward { get => _reward; }

        public void SetReward(MELROREN.Model.CardReward reward)
        {
            // The reward is stored before SetData so that Reward returns it; reward must not be
            // null, since its Rarity and Amount are read at once.
            _reward = reward;
            SetData(_reward.Rarity, _reward.Amount);
        }

        /// <summary>
        /// Calling this directly updates the visuals but leaves Reward holding any earlier value.
        /// </summary>
        public void SetData(MELROREN.Properties.CardProperties.CardRarity rarity, int amount)
        {
            cardImage.sprite = cardFrameImages.GetBackImage2D(rarity);
            // The amount goes in as the single integer argument of the localized "amount" entry.
            IXBERO.Localization.TextLocalizer.SetOriginalText(cardAmountText, IXBERO.Localization.Localization.Format(IXBERO.Localization.Localization.Key("amount"), new IXBERO.Localization.Localization.RawString[] { IXBERO.Localization.Localization.Integer(amount) }), true, true);
        }
    }
}
