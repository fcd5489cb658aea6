/*
 * Asks whether the player enjoys the game and routes the answer to RatingAnswerYesAlert or
 * RatingAnswerNoAlert, hiding itself before showing the next alert.
 */
using System;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class RatingRequestAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI description;

        public static void AttemptToShowPopup()
        {
            RateGameController rateGameController = RootController.Instance.RateGameController;
            TutorialController tutorialController = RootController.Instance.TutorialController;

            // Shows the alert only when the rating controller allows it and the
            // "CardPacksTutorial" tutorial is finished. Tokens are consumed and the current UTC
            // time is stored before the alert is shown.
            if (rateGameController.MayShowRatingPopup() &&
                tutorialController.HasFinishedTutorial("CardPacksTutorial"))
            {
                rateGameController.ConsumeAllTokens();
                rateGameController.LastTimeRatingAsked = DateTime.UtcNow;
                
                AlertController.Instance.Show<RatingRequestAlert>();
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            // The title is placed on a new line and passed as the argument to the question key.
            description.SetOriginalText(Localization.Format(
                Localization.Key("rating_do_like_playing"),
                Localization.Format(
                    "\n{0}",
                    SharedKeys.GetTitle())),
                adaptSizeFirst: true,
                forceUpdate: true);
        }

        public void OnYesClicked()
        {
            Hide();
            AlertController.Instance.Show<RatingAnswerYesAlert>();
        }

        public void OnNoClicked()
        {
            Hide();
            AlertController.Instance.Show<RatingAnswerNoAlert>();
        }
    }
}
