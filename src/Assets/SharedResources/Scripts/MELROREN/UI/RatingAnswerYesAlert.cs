/*
 * On yes, hides the alert, records that a rating was given, then opens the native app rating for
 * the store id; no only hides.
 */
using IXBERO.AlertSystem;
using IXBERO.Native2;
using MELROREN.Controller;
using MELROREN.Tutorial;
using UnityEngine;

namespace MELROREN.UI
{
    public class RatingAnswerYesAlert : Alert
    {
        public void OnYesClicked()
        {
            Hide();
            RootController.Instance.RateGameController.HasGivenRating = true;
            NativeBindings.Instance.RateThisApp(Constants.StoreId, string.Empty, string.Empty);
        }

        public void OnNoClicked()
        {
            Hide();
        }
    }
}
