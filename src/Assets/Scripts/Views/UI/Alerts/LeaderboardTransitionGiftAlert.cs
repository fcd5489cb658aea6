/*
 * Shows four localized sentences explaining a gift, the last containing a tappable forum link,
 * together with a large image of the given card pack. SetData builds the text with a TextMeshPro
 * link whose ID is TMPLinkId. OnExplanationClicked, wired to a pointer event, finds the link under
 * the press position and opens a fixed web address only when that link's ID matches.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.CardPacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    public class LeaderboardTransitionGiftAlert : Alert
    {
        /// <summary>
        /// Ties the link built in SetData to the check in OnExplanationClicked, so both must use
        /// this same ID.
        /// </summary>
        private const string TMPLinkId = "forumLink";

        [SerializeField] private TextMeshProUGUI explanationText = null;
        [SerializeField] private Image cardPackImage = null;
        [SerializeField] private CardPackImages cardPackImages = null;

        [SerializeField] private Color urlLinkColor = default(Color);

        public void SetData(CardPack cardPack)
        {
            // Link attribute text, used with Local.Tagged around the forum label.
            string sparksForumLink = string.Format("link={0}", TMPLinkId);

            Local.RawString explanationSentence0 = Local.Key("leaderboard_gift_sentence_0");

            Local.RawString explanationSentence1 = Local.Key("leaderboard_gift_sentence_1");

            Local.RawString explanationSentence2 = Local.Key("leaderboard_gift_sentence_2");

            Local.RawString explanationSentence3 = Local.Format(Local.Key("leaderboard_gift_sentence_3"), 
                Local.Underlined(Local.Colored(urlLinkColor, Local.Tagged(sparksForumLink, Local.Key("quanotro.forum")))));

            // Sentence 0 is on the first line, sentences 1 and 2 share the second line separated
            // by a space, and sentence 3 is on the third line.
            Local.RawString explanationText = Local.Format("{0}\n{1} {2}\n{3}",
                explanationSentence0, explanationSentence1, explanationSentence2, explanationSentence3);

            this.explanationText.SetOriginalText(explanationText);

            // Set the card pack image.
            this.cardPackImage.sprite = this.cardPackImages.GetLargeSprite(cardPack.Properties.PackType);
        }

        public void OnExplanationClicked(BaseEventData data)
        {
            // Check if the mouse is hovering over a link
            PointerEventData pointerEventData = data as PointerEventData;
            // Any event that is not a pointer event is ignored.
            if (pointerEventData == null) return;

            // Hit-tests the position where the press started, not where it was released.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(
                this.explanationText, pointerEventData.pressPosition, pointerEventData.pressEventCamera);

            // The index must fall inside the text's link count and the link ID must match, so
            // other links or misses do nothing.
            if (linkIndex >= 0 && linkIndex < this.explanationText.textInfo.linkCount &&
                this.explanationText.textInfo.linkInfo[linkIndex].GetLinkID() == TMPLinkId)
            {
                Application.OpenURL(@"https://www.game-studio.example/calrofen_update");
            }
        }
    }
}
