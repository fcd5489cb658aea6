/*
 * Each time it is enabled, fills a localized feedback message with a coloured contact literal;
 * both buttons simply hide it.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using UnityEngine;

namespace MELROREN.UI
{
    public class RatingAnswerNoAlert : Alert
    {
        [SerializeField] private TMPro.TextMeshProUGUI sendRatingTo;
        /// <summary>
        /// Applied only to the inserted contact text, not to the whole message.
        /// </summary>
        [SerializeField] private Color emailColor;

        protected override void OnEnable() {
            base.OnEnable();

            sendRatingTo.SetOriginalText(Localization.Format(
                Localization.Key("rating_feedback_at"),
                Localization.Colored(emailColor, Localization.Literal("feedback@games.example"))),
                adaptSizeFirst: true,
                forceUpdate: true);
        }
        
        public void OnYesClicked()
        {
            Hide();
        }

        public void OnNoClicked()
        {
            Hide();
        }
    }
}
