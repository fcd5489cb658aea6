/*
 * Places the player in a card pack discount test group and shows the matching offer. The group
 * string from ABTestProperties is recorded in the split test stats, then mapped to a step. A turns
 * on timed discounts, B turns on one-time discounts, and C ends at once without a message. A and B
 * show a centered message, mark the store badge and end the tutorial on the next click.
 */
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Tutorial
{
    public class CardPackDiscountTutorial : TutorialBase
    {
        private enum Step
        {
            A,
            B,
            C,
        }

        public CardPackDiscountTutorial(TutorialController controller) : base(controller) { }

        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            var abtest = new ABTestProperties();
            // The choice is recorded before the group is checked, so an unrecognised group is
            // still stored. That case only logs an error and enters no step.
            RootController.Instance.GameStats.SplitTestStats.SetChoice("cardPackDiscountGroup", abtest.CardPackDiscountGroup);

            if (abtest.CardPackDiscountGroup == "A")
            {
                GoToStep(Step.A);
            }
            else if (abtest.CardPackDiscountGroup == "B")
            {
                GoToStep(Step.B);
            }
            else if (abtest.CardPackDiscountGroup == "C")
            {
                GoToStep(Step.C);
            }
            else
            {
                Debug.LogErrorFormat("Encountered an unknown card pack discount AB test group: {0}", abtest.CardPackDiscountGroup);
            }
        }

        void GoToStep(Step step)
        {
            switch (step)
            {
                case Step.A:
                    var abtest = new ABTestProperties();
                    // Both the message and EnableTimedDiscounts read
                    // TimedCardPackDiscountDuration, so the shown duration matches the enabled
                    // one.
                    ShowCenterText(Localization.Format(Localization.Key("tutorial_cardpack_discount_timed"),
                        Localization.Integer(abtest.TimedCardPackDiscountDuration)), autoHideInkDrops: true);
                    RootController.Instance.CardPackDiscountController.EnableTimedDiscounts(abtest.TimedCardPackDiscountDuration);
                    ShowStoreBadge();
                    RunOnClick(() => EndTutorial());
                    break;
                case Step.B:
                    ShowCenterText(Localization.Key("tutorial_cardpack_discount_one_time"), autoHideInkDrops: true);
                    RootController.Instance.CardPackDiscountController.EnableOneTimeDiscounts();
                    ShowStoreBadge();
                    RunOnClick(() => EndTutorial());
                    break;
                case Step.C:
                    EndTutorial();
                    break;
            }
        }

        void ShowStoreBadge()
        {
            // The controller is told the badge was shown in every case. The badge and store
            // pointer appear on screen only when the tab bar exists and is fully shown.
            base.Controller.SetStoreBadgeShown();
            if (IXBERO.UI.UIBehaviourSingleton<UI.TabBarController>.IsAvailable && IXBERO.UI.UIBehaviourSingleton<UI.TabBarController>.Instance.IsFullyShown)
            {
                Presenter.ShowBadge("storeButtonBadge", show: true);
                PointAt("storeButtonPointer");
            }
        }
    }
}
