/*
 * Shows two click-advanced messages before a checkpoint boss battle, then starts the battle and
 * ends. OnTutorialStarted finds the scene's BattleControllerCheckpoint and keeps it until
 * OnTutorialEnded clears it. The first message names the checkpoint's first-victory reward card.
 */
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Properties;
using MELROREN.Track;
using UnityEngine;

namespace MELROREN.Tutorial
{
    public class BossBattleTutorial : TutorialBase
    {
        private enum Step
        {
            GetReadyText,
            IfYouWinText,
            TutorialExit,
        }

        private Step _step;

        private BattleControllerCheckpoint _battleController;

        public BossBattleTutorial(TutorialController controller) : base(controller)
        { }

        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            Tracking.Instance.TrackEvent(EventIDs.TutorialBossBattleStart);

            _battleController = GameObject.FindObjectOfType<BattleControllerCheckpoint>();
            // Without a checkpoint controller, no message can name the boss and the battle cannot
            // be started. The tutorial logs an error and closes before any step runs.
            if (_battleController == null)
            {
                Debug.LogErrorFormat("Couldn't find an instance of {0} in the scene. Closing tutorial.", typeof(BattleControllerCheckpoint));
                EndTutorial(false, false);
                return;
            }

            GoToStep(Step.GetReadyText);
        }

        public override void OnTutorialEnded()
        {
            base.OnTutorialEnded();
            _battleController = null;
        }

        void GoToNextStep()
        {
            GoToStep(_step + 1);
        }

        void GoToStep(Step step)
        {
            _step = step;
            switch (_step)
            {
                case Step.GetReadyText:
                    // Builds card properties from the checkpoint's first-victory reward card only
                    // to look up its localized name for the message.
                    var boss = new CardProperties(_battleController.CheckPoint.Properties.FirstVictoryRewardCard);
                    var text = Localization.Format(Localization.Key("tutorial_boss_get_ready"), CalrofenLocalizations.GetCardName(boss));
                    ShowTextInBattleCenter(text);
                    RunOnClick(GoToNextStep);
                    break;
                case Step.IfYouWinText:
                    ShowTextInBattleCenter(Localization.Key("tutorial_boss_if_you_win"));
                    RunOnClick(GoToNextStep);
                    break;
                case Step.TutorialExit:
                    // The battle start uses _battleController before EndTutorial; OnTutorialEnded
                    // sets that field to null.
                    _battleController.StartBattleAfterCountdown();
                    EndTutorial();
                    break;
            }
        }

        void ShowTextInBattleCenter(Localization.RawString text, bool playSound = false)
        {
            // Anchors the text at battleViewCenter and hides ink drops automatically.
            ShowText(text, "battleViewCenter", playSound: playSound, autoHideInkDrops: true);
        }
    }
}
