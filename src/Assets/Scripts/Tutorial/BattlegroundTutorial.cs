/*
 * Walks the player through four click-advanced messages about a newly reached battleground, then
 * ends. OnTutorialStarted logs a tracking event and enters NewLand. Each step formats a localized
 * message with the creature type word, shows it centered and advances on the next click. One step
 * also points at the battleground's unique cards. GoToNextStep adds one to the step, so the enum
 * order is the message order.
 */
using IXBERO.Localization;
using MELROREN.Track;
using UnityEngine;

namespace MELROREN.Tutorial
{
    public class BattlegroundTutorial : TutorialBase
    {
        private enum Step
        {
            NewLand,
            NewCreatures,
            CreaturesToWin,
            KeepThatInMind,
            TutorialExit
        }

        private Step _step;

        public BattlegroundTutorial(TutorialController controller) : base(controller)
        { }

        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            Tracking.Instance.TrackEvent(EventIDs.TutorialNewBattlegroundStart);
            GoToStep(Step.NewLand);
        }

        void GoToNextStep()
        {
            GoToStep(_step + 1);
        }

        void GoToStep(Step step)
        {
            _step = step;
            // Each case body sits in braces because switch sections share one scope in C#, and
            // this lets every case declare its own key, typeKey and message.
            switch (_step)
            {
                case Step.NewLand:
                    {
                        var key = Localization.Key("tutorial_battleground_new_land");
                        // Only this first message uses the singular creature type; the later ones
                        // use the plural.
                        var typeKey = SharedKeys.GetCreatureTypeSingular();
                        var message = Localization.Format(key, typeKey);
                        ShowCenterText(message, false, false, true);
                        RunOnClick(GoToNextStep);
                    }
                    break;
                case Step.NewCreatures:
                    {
                        var key = Localization.Key("tutorial_battleground_new_creatures");
                        var typeKey = SharedKeys.GetCreatureTypePlural();
                        var message = Localization.Format(key, typeKey);
                        ShowCenterText(message, false, false, true);
                        RunOnClick(GoToNextStep);
                    }
                    break;
                case Step.CreaturesToWin:
                    {
                        string key = Localization.Key("tutorial_battleground_creatures_to_win");
                        var typeKey = SharedKeys.GetCreatureTypePlural();
                        var message = Localization.Format(key, typeKey);
                        ShowCenterText(message, false, false, true);
                        // Adds a pointer at the element registered as uniqueBattlegroundCards
                        // while the message is shown.
                        PointAt("uniqueBattlegroundCards");
                        RunOnClick(GoToNextStep);
                    }
                    break;
                case Step.KeepThatInMind:
                    {
                        string key = Localization.Key("tutorial_battleground_keep_that_in_mind");
                        var typeKey = SharedKeys.GetCreatureTypePlural();
                        var message = Localization.Format(key, typeKey);
                        ShowCenterText(message, false, false, true);
                        RunOnClick(GoToNextStep);
                    }
                    break;
                case Step.TutorialExit:
                    EndTutorial();
                    break;
            }
        }
    }
}
