using MELROREN.Controller;
using MELROREN.SceneLoading;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// The campaign tab of the main scene: the world map, the card pack slots and the way into the endurance mode. Once it
    /// is shown, the screen tutorials that are due run; when no tutorial runs, the rating request may show.
    /// </summary>
    public class CampaignViewController : ViewController
    {
        [SerializeField]
        private CardPackController cardPackController;

        [SerializeField]
        private Button enduranceButton;

        public override ViewType Type { get { return ViewType.Campaign; } }

        /// <summary>
        /// Returns the bar of card pack slots.
        /// </summary>
        public CardPackController CardPackController { get { return cardPackController; } }

        protected override void OnShowing()
        {
            base.OnShowing();
            enduranceButton.interactable = RootController.Instance.EnduranceController.IsUnlocked;
        }

        protected override void OnShown()
        {
            base.OnShown();
            if (!RootController.Instance.TutorialController.StartCampaignTutorials() &&
                RootController.Instance.TutorialController.CurrentTutorial == null)
            {
                RatingRequestAlert.AttemptToShowPopup();
            }
        }

        public void OnEnduranceClicked()
        {
            RootController.Instance.EnduranceController.UnlockedSeenByPlayer = true;
            RegularLoader.LoadScene(Constants.SCENE_ENDURANCE);
        }
    }
}
