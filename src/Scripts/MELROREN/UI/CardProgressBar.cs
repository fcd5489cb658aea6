/*
 * Shows a card's progress toward its next level as a fill amount, a localized "current/required"
 * label, and a full or not-full state. SetCard stores the card and refreshes the bar. The
 * parameterless SetProgressBar decides visibility from the card. The bool overload shows or hides
 * the root and, when shown, fills in progress and state from Card.
 */
using MELROREN.Effects;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class CardProgressBar : MonoBehaviour
    {
        [SerializeField]
        GameObject progressBarRoot;
        [SerializeField]
        PeriodicHighlight progressBarHighlight;
        [SerializeField]
        Image progressBarFillFull;
        [SerializeField]
        Image progressBarFillNotFull;
        [SerializeField]
        TMPro.TextMeshProUGUI progressBarLabel;
        [SerializeField]
        Image progressBarIcon;

        [SerializeField]
        Sprite incompleteProgressIcon;
        [SerializeField]
        Sprite completeProgressIcon;

        public PlayerCard Card { get; private set; }

        public void SetCard(PlayerCard card)
        {
            Card = card;
            SetProgressBar();
        }

        public void SetProgressBar()
        {
            SetProgressBar(ShouldShowProgressBar());
        }

        public void SetProgressBar(bool showProgress)
        {
            // When showProgress is true, Card is read below, so callers passing true need a card
            // set.
            progressBarRoot.SetActive(showProgress);
            if (showProgress)
            {
                int currentLevelRequiredProgress = Card.RequiredProgressForNextLevel;
                SetProgress(Card.Progress, currentLevelRequiredProgress);
                // The bar counts as full only when a real requirement exists (not -1) and progress
                // has reached it. For example, 120 of 120 is full and 119 of 120 is not.
                SetProgressBarState(currentLevelRequiredProgress != -1 && Card.Progress >= currentLevelRequiredProgress);
            }
        }

        bool ShouldShowProgressBar()
        {
            // Hidden when there is no card or when the requirement for the next level is negative.
            return Card != null && Card.RequiredProgressForNextLevel >= 0;
        }

        void SetProgress(long current, long nextMax)
        {
            // A zero or negative max falls back to the current value. For example, current 30 with
            // nextMax 0 becomes 30/30 and fills to 1.
            if (nextMax <= 0)
            {
                nextMax = current;
            }

            // Example: 30 of 120 gives a fill of 0.25. Progress past the max, such as 150 of 120,
            // is clamped to 1.
            progressBarFillNotFull.fillAmount = Mathf.Clamp01((float)current / nextMax);

            IXBERO.Localization.TextLocalizer.SetOriginalText(progressBarLabel, IXBERO.Localization.Localization.Format(IXBERO.Localization.Localization.Key("progress"), new IXBERO.Localization.Localization.RawString[] { IXBERO.Localization.Localization.Integer(current), IXBERO.Localization.Localization.Integer(nextMax) }), true, true);
        }

        void SetProgressBarState(bool barIsFull)
        {
            // Exactly one of the two fill images is active. The full state also swaps the icon and
            // turns on the periodic highlight.
            progressBarFillNotFull.gameObject.SetActive(!barIsFull);
            progressBarFillFull.gameObject.SetActive(barIsFull);
            progressBarIcon.sprite = barIsFull ? completeProgressIcon : incompleteProgressIcon;
            progressBarHighlight.enabled = barIsFull;
        }
    }
}
