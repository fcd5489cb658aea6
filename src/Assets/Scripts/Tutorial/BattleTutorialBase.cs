using IXBERO.Localization;
using MELROREN.Battle.Card;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.Tutorial
{
    /// <summary>
    /// A scripted tutorial battle: it builds both players from its properties, starts the battle and runs its script of
    /// steps on the BattleControllerTutorial of the scene, going on when the opponent or the player plays a card or the
    /// battle ends.
    /// </summary>
    public abstract class BattleTutorialBase : TutorialBase
    {
        private const string BattleCenterAnchor = "battleViewCenter";
        private const string PlayerAnchor = "battleViewPlayer";
        private const string PlayerTableSlotAnchor = "playerTableSlot";

        protected BattleControllerTutorial _battleController;

        private bool _nextStepWhenOpponentPlaysCard;
        private bool _nextStepWhenPlayerPlaysCard;
        private bool _nextStepWhenBattleEnded;
        private bool _pauseWhenOpponentPlaysCard;

        protected BattleTutorialBase(TutorialController controller, BattleTutorialProperties properties) : base(controller)
        {
            Properties = properties;
        }

        public BattleTutorialProperties Properties { get; private set; }

        protected BattlePlayer Player
        {
            get { return _battleController.Player; }
        }

        protected BattlePlayer Opponent
        {
            get { return _battleController.Opponent; }
        }

        public abstract AIProperties GetAiProperties();

        public abstract BattlePlayer CreateTutorialPlayer();

        public abstract BattlePlayer CreateTutorialOpponent();

        protected abstract void StartBattleScript();

        protected abstract void GoToNextStep();

        protected virtual void ResetTutorial()
        {
            _nextStepWhenOpponentPlaysCard = false;
            _nextStepWhenPlayerPlaysCard = false;
            _nextStepWhenBattleEnded = false;
            _pauseWhenOpponentPlaysCard = false;
        }

        /// <summary>
        /// Finds the scene's tutorial battle (set up with this tutorial) and starts it after the countdown; the script starts with the battle.
        /// </summary>
        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            _battleController = Object.FindObjectOfType<BattleControllerTutorial>();
            _battleController.OnBattleDidStartEvent += StartBattleScript;
            _battleController.OnPlayerCardPlayedEvent += OnPlayerCardPlayed;
            _battleController.OnBattleDidEndEvent += OnBattleEnded;
            _battleController.BattlePresenter.OpponentPlayAnimationFinishedEvent += OnOpponentCardPlayed;
            _battleController.StartBattleAfterCountdown();
        }

        public override void OnTutorialEnded()
        {
            base.OnTutorialEnded();
            _battleController.OnBattleDidStartEvent -= StartBattleScript;
            _battleController.OnPlayerCardPlayedEvent -= OnPlayerCardPlayed;
            _battleController.OnBattleDidEndEvent -= OnBattleEnded;
            _battleController.BattlePresenter.OpponentPlayAnimationFinishedEvent -= OnOpponentCardPlayed;
        }

        public virtual void OnOpponentCardPlayed(BattleCardPresenter presenter, int tableIndex)
        {
            if (_pauseWhenOpponentPlaysCard)
            {
                _pauseWhenOpponentPlaysCard = false;
                PauseBattle();
            }
            if (_nextStepWhenOpponentPlaysCard)
            {
                _nextStepWhenOpponentPlaysCard = false;
                GoToNextStep();
            }
        }

        private void OnPlayerCardPlayed(int tableIndex)
        {
            if (_nextStepWhenPlayerPlaysCard)
            {
                _nextStepWhenPlayerPlaysCard = false;
                GoToNextStep();
            }
        }

        private void OnBattleEnded()
        {
            if (_nextStepWhenBattleEnded)
            {
                _nextStepWhenBattleEnded = false;
                GoToNextStep();
            }
        }

        #region Script helpers

        protected void PauseBattle()
        {
            _battleController.Pause();
        }

        protected void PlayBattle()
        {
            _battleController.Play();
        }

        protected void DisableAi()
        {
            _battleController.AiController.SetEnabled(false);
        }

        protected void EnableAi()
        {
            _battleController.AiController.SetEnabled(true);
        }

        protected void GoToNextStepWhenOpponentPlaysCard()
        {
            _nextStepWhenOpponentPlaysCard = true;
        }

        protected void GoToNextStepWhenPlayerPlaysCard()
        {
            _nextStepWhenPlayerPlaysCard = true;
        }

        protected void GoToNextStepWhenBattleEnded()
        {
            _nextStepWhenBattleEnded = true;
        }

        protected void PauseBattleWhenOpponentPlaysCard()
        {
            _pauseWhenOpponentPlaysCard = true;
        }

        /// <summary>
        /// The opponent plays the first card of its hand with the trait, into the slot (or its first free one); the script
        /// pays for it when its energy falls short.
        /// </summary>
        protected void PlayOpponentCardWithTrait(CardProperties.Trait trait, int tableIndex = -1)
        {
            int handIndex = System.Array.FindIndex(Opponent.Hand, card => card != null && card.HasTrait(trait));
            if (handIndex < 0)
            {
                Debug.LogErrorFormat("The tutorial opponent has no card with {0} in its hand.", trait);
                return;
            }
            if (tableIndex < 0)
                tableIndex = System.Array.FindIndex(Opponent.Table, card => card == null || card.IsDead);

            Opponent.CurrentEnergy = Mathf.Max(Opponent.CurrentEnergy, Opponent.Hand[handIndex].EnergyCost);
            _battleController.OpponentPlaysCard(handIndex, tableIndex);
        }

        protected void ShowTextOnPlayer(Localization.RawString text)
        {
            ShowText(text, PlayerAnchor, autoHideInkDrops: true);
        }

        protected void ShowTextInBattleCenter(Localization.RawString text)
        {
            ShowText(text, BattleCenterAnchor, autoHideInkDrops: true);
        }

        /// <summary>
        /// Shows the player where to drag a card: the table slot glows and is pointed at; the other slots take no card.
        /// </summary>
        protected void ShowDragAnimation(int tableIndex)
        {
            for (int i = 0; i < Player.Table.Length; i++)
                _battleController.BattlePresenter.SetPlayerTableSlotLocked(i, i != tableIndex);
            _battleController.BattlePresenter.GetPlayerTableSlot(tableIndex).SetHighlight(true);
            PointAt(PlayerTableSlotAnchor + tableIndex);
        }

        protected void HideDragAnimations()
        {
            for (int i = 0; i < Player.Table.Length; i++)
                _battleController.BattlePresenter.SetPlayerTableSlotLocked(i, false);
            HidePointers();
        }

        /// <summary>
        /// Ends the tutorial and the battle: the player gets the tutorial card pack and the end of the battle is shown.
        /// </summary>
        protected void GiveCardPackAndContinueToGame()
        {
            EndTutorial();
            _battleController.ApplyAndShowBattleResult();
        }

        protected void RestartTutorial()
        {
            EndTutorial(false);
            WelcomeTutorialLoader.LoadScene("BattleView", null);
        }

        #endregion
    }
}
