/*
 * Scripts the third tutorial battle as a chain of steps. The opponent plays a fast-attack card,
 * then a drain card, then an ambush card, and each play pauses the battle for a trait explanation.
 * GoToStep does the work for one step, and GoToNextStep moves to the next enum value. Steps
 * advance on screen clicks, card plays, finished explanations or the end of the battle.
 * OnOpponentCardPlayed records where the opponent's latest card landed, and the explanation steps
 * read that slot. The battle result decides between a reward and a restart-or-continue prompt.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Battle.Card;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Track;
using UnityEngine;

namespace MELROREN.Tutorial
{
    public class BattleTutorial_03 : BattleTutorialBase
    {
        /// <summary>
        /// Declaration order is the script order, since GoToNextStep adds one to the current value;
        /// moving or inserting a member changes which step follows which.
        /// </summary>
        private enum Step
        {
            Initialize,
            EnteringBattleView,
            OpponentPlayedCardWithFastAttack,
            ExplainHowToCounterFastAttack,
            PlayerPlaysCardToCounterFastAttack,
            OpponentPlaysCardWithDrain,
            OpponentPlayedCardWithDrain,
            ExplainEnergyAgain,
            OpponentPlaysCardWithAmbush,
            OpponentPlayedCardWithAmbush,
            WaitUntilBattleEnded,
            BattleEnded,
            RestartTutorial,
            ContinueToMainScene
        }

        private Step _step;
        /// <summary>
        /// Opponent table index of the most recent opponent card; a card played into slot 2 makes
        /// the explanation steps read Opponent.Table[2].
        /// </summary>
        private int _opponentTableSlot;

        public BattleTutorial_03(TutorialController controller) : base(controller, new BattleTutorialProperties(2))
        { }

        /// <summary>
        /// Runs the base reset first, then rewinds the script to Initialize.
        /// </summary>
        protected override void ResetTutorial()
        {
            base.ResetTutorial();
            _step = Step.Initialize;
        }

        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            // Resetting after the base start means every start, a restart included, begins at
            // Initialize.
            ResetTutorial();
            Tracking.Instance.TrackEvent(EventIDs.TutorialBattleStarted_03);
        }

        #region Abstract Method implementations

        public override AIProperties GetAiProperties()
        {
            return Properties.AIProperties;
        }

        public override BattlePlayer CreateTutorialPlayer()
        {
            return BattlePlayer.CreateTutorialPlayer(Properties);
        }

        public override BattlePlayer CreateTutorialOpponent()
        {
            return BattlePlayer.CreateTutorialOpponent(Properties);
        }

        protected override void StartBattleScript()
        {
            // The battle stays paused with the AI off, so the opponent plays only when a step asks
            // for a card.
            PauseBattle();
            DisableAi();
            HideTexts(true);
            EnableScreenClick();
            GoToStep(Step.EnteringBattleView);
        }

        protected override void GoToNextStep()
        {
            GoToStep(_step + 1);
        }
        #endregion

        /// <summary>
        /// Stores the step before switching on it. Initialize, RestartTutorial and
        /// ContinueToMainScene have no case, so going to them only records the step.
        /// </summary>
        void GoToStep(Step nextStep)
        {
            _step = nextStep;
            switch (_step)
            {
                case Step.EnteringBattleView:
                    HideTexts(true);
                    EnableScreenClick();
                    Player.CanDrawCards = true;
                    Opponent.CanDrawCards = true;

                    for (int i = 0; i < Player.Hand.Length; i++)
                    {
                        // Draws one card for each hand slot without revealing it.
                        _battleController.DrawPlayerCard(i, revealCard: false);
                    }
                    _battleController.FillOpponentHand();

                    PlayOpponentCardWithTrait(CardProperties.Trait.FastAttacker, 1);
                    // Both the advance and the pause wait on the opponent's next card play, so the
                    // script stops on the fast attacker and moves to its explanation.
                    GoToNextStepWhenOpponentPlaysCard();
                    PauseBattleWhenOpponentPlaysCard();
                    break;
                case Step.OpponentPlayedCardWithFastAttack:
                    StartTraitsTutorial(CardProperties.Trait.FastAttacker, true);
                    break;
                case Step.ExplainHowToCounterFastAttack:
                    // Reads the card recorded by OnOpponentCardPlayed, so the counter hint
                    // describes the fast attacker just played.
                    ShowTextOnPlayer(SharedKeys.GetTutorialCounterHighAttack(Opponent.Table[_opponentTableSlot].Properties));
                    RunOnClick(GoToNextStep);
                    break;
                case Step.PlayerPlaysCardToCounterFastAttack:
                    HideTexts(true);
                    // Clicks are turned off, so only the player's card play advances this step.
                    DisableScreenClick();
                    ShowDragAnimation(1);
                    GoToNextStepWhenPlayerPlaysCard();
                    break;
                case Step.OpponentPlaysCardWithDrain:
                    HideDragAnimations();
                    PlayBattle();
                    // The battle runs again and the drain card is played four seconds later; that
                    // play then pauses the battle and advances to its explanation.
                    PlayCardWithTraitDelayed(CardProperties.Trait.Drain, 4f);
                    GoToNextStepWhenOpponentPlaysCard();
                    PauseBattleWhenOpponentPlaysCard();
                    break;
                case Step.OpponentPlayedCardWithDrain:
                    StartTraitsTutorial(CardProperties.Trait.Drain, false);
                    break;
                case Step.ExplainEnergyAgain:
                    string message = Localization.Format(Localization.Key("tutorial_battle_timing_is_critical"), SharedKeys.GetCreatureTypePlural());
                    ShowTextOnPlayer(message);
                    RunOnClick(GoToNextStep);
                    break;
                case Step.OpponentPlaysCardWithAmbush:
                    HideTexts(true);
                    DisableScreenClick();
                    PlayBattle();
                    PlayCardWithTraitDelayed(CardProperties.Trait.Ambush, 4f);
                    GoToNextStepWhenOpponentPlaysCard();
                    PauseBattleWhenOpponentPlaysCard();
                    break;
                case Step.OpponentPlayedCardWithAmbush:
                    StartTraitsTutorial(CardProperties.Trait.Ambush, false);
                    break;
                case Step.WaitUntilBattleEnded:
                    HideTexts(true);

                    // From here the AI plays normally, and no step advances until the battle ends.
                    EnableAi();
                    PlayBattle();
                    GoToNextStepWhenBattleEnded();
                    break;
                case Step.BattleEnded:
                    if (_battleController.PlayerWon)
                    {
                        ShowTextInBattleCenter(Localization.Key("tutorial_battle_proven_yourself_worthy"));
                        RunOnClick(GiveCardPackAndContinueToGame);
                    }
                    else
                    {
                        // On a loss, a two-button alert offers a restart or continuing. Cancelling
                        // and the close button are turned off, so the choice goes through one of
                        // the two callbacks.
                        AlertController.Instance.Show<GenericAlert>(alert =>
                        {
                            alert.ConfigureAsDoubleButtonAlert(
                                Localization.Key("tutorial_battle_lost_replay_or_continue"),
                                Localization.Key("restart"),
                                Localization.Key("continue_message_simple"),
                                () => RestartTutorial(),
                                () => GiveCardPackAndContinueToGame(),
                                null);
                            alert.Cancellable = false;
                            alert.CloseButtonEnabled = false;
                        });
                    }
                    break;
            }
        }

        void PlayCardWithTraitDelayed(CardProperties.Trait trait, float delaySeconds)
        {
            // Plays the card through a coroutine that invokes PlayOpponentCardWithTrait after
            // delaySeconds, rather than at once.
            Invoker.CoroutineRunner.Run(Invoker.ActionRoutine.InvokeAction(() => PlayOpponentCardWithTrait(trait), delaySeconds));
        }

        public override void OnOpponentCardPlayed(BattleCardPresenter presenter, int tableIndex)
        {
            // The slot is stored before the base call, so it is already set if the base handling
            // advances the step.
            _opponentTableSlot = tableIndex;
            base.OnOpponentCardPlayed(presenter, tableIndex);
        }

        /// <summary>
        /// Starts the explanation for the card at _opponentTableSlot. Handlers are attached before
        /// StartExplanation so an event raised during the start is not missed. Each trigger waits
        /// for a click. The finished event advances this script, for example from
        /// OpponentPlayedCardWithDrain to ExplainEnergyAgain.
        /// </summary>
        void StartTraitsTutorial(CardProperties.Trait trait, bool showExtensiveExplanation)
        {
            var controller = Controller.AbilitiesTutorial;
            var state = controller.InitTraitExplanation(trait, Opponent.Table[_opponentTableSlot].OriginalCard, _opponentTableSlot, showExtensiveExplanation);
            state.WaitForTrigger += OnTraitExplanationClickNeeded;
            state.ExplanationFinished += OnTraitExplanationFinished;
            state.StartExplanation();
        }

        void OnTraitExplanationClickNeeded(AbilitiesTutorial.TraitExplanationState state)
        {
            RunOnClick(state.GoToNextStep);
        }

        void OnTraitExplanationFinished(AbilitiesTutorial.TraitExplanationState state)
        {
            GoToNextStep();
        }
    }
}
