/*
 * Drives the endurance-mode tier screen. Enabling the view binds the battle button to the
 * controller's tier-change event and fills the tier presenter. Showing it refreshes the battle
 * button, plays any pending tier rewards and starts a once-a-second loop that redraws the
 * countdown and reset buttons; hiding it stops that loop. Both resets go through confirmation
 * alerts, and the paid one spends diamonds first. While rewards animate, _isGivingRewards and the
 * canvas group's raycast blocking keep resets and clicks out.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.SceneLoading;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

namespace MELROREN.UI
{
    public class EnduranceTierViewController : ViewController
    {
        private const int MinuteInSeconds = 60;
        private const int HourInSeconds = 3600;
        private const int DayInSeconds = 86400;

        private const string DaysKey = "days";
        private const string HoursKey = "hours";
        private const string MinutesKey = "minutes";
        private const string SecondsKey = "seconds";

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField]
        [Header("Endurance")]
        private EnduranceTiersPresenter tiersPresenter;
        [SerializeField] private TextMeshProUGUI timeLeft;
        [SerializeField] private Button battleButton;
        [SerializeField] private Button resetFreeButton;
        [SerializeField] private Button resetPaidButton;
        [SerializeField] private TextMeshProUGUI resetPaidCostText;

        private Coroutine _timeLeftUpdateRoutine;
        /// <summary>
        /// Set only while GiveTierRewards runs; the reset paths check it so a reset cannot
        /// interleave with the reward animation.
        /// </summary>
        private bool _isGivingRewards = false;

        public override ViewController.ViewType Type { get { return ViewController.ViewType.EnduranceTiers; } }
        public CanvasGroup CanvasGroup { get { return canvasGroup; } }

        private EnduranceController EnduranceController { get { return RootController.Instance.EnduranceController; } }

        private void ResetController()
        {
            if(_isGivingRewards)
            {
                return;
            }

            // The run is ended before the presenter is refilled, so the presenter draws the
            // post-reset state, and the difficulty check runs last against that state.
            EnduranceController.EndRun();
            tiersPresenter.SetData();
            TryShowDifficultyIncreased();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with the unsubscribe in OnDisable; without that pairing, a disabled view
            // would still be called on every tier change.
            RootController.Instance.EnduranceController.OnCurrentTierChanged += SetBattleButton;
            tiersPresenter.SetData();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RootController.Instance.EnduranceController.OnCurrentTierChanged -= SetBattleButton;
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            SetBattleButton();
            TryGiveTierRewards();
            StartUpdatingTimeLeft();
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            StopUpdatingTimeLeft();
        }

        public void OnBattleClicked()
        {
            UIBehaviourSingleton<NavigationController>.Instance.Show(ViewController.ViewType.CardCollection);
        }

        public void OnPaidResetClicked()
        {
            if (!_isGivingRewards)
            {
                // PayAndReset runs only if the player confirms; the cost in the message is read
                // when the alert opens, and PayAndReset reads it again.
                AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeYesNoAlert("endurance_reset_message_diamonds".Key().Format(Localization.Integer(EnduranceController.ResetCost)), PayAndReset));
            }
        }

        public void OnFreeResetClicked()
        {
            if (!_isGivingRewards)
            {
                AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeYesNoAlert("endurance_reset_message".Key(), ResetController));
            }
        }

        public void OnBackClicked()
        {
            RegularLoader.LoadScene("Main", null);
        }

        private void PayAndReset()
        {
            var cost = EnduranceController.ResetCost;
            // Checked again at payment time because the balance may have changed since the alert
            // opened; on a shortfall nothing is spent and no reset happens.
            if (cost > RootController.Instance.Player.Diamonds)
            {
                Debug.LogErrorFormat("The player tried to reset the endurancemode, but can't afford it ({0} / {1} diamonds)", RootController.Instance.Player.Diamonds, cost);
                return;
            }

            RootController.Instance.Player.SpendDiamonds(cost);
            ResetController();
        }

        private void TryShowDifficultyIncreased()
        {
            if (EnduranceController.HasIncreasedDifficultyLevel(true))
            {
                AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert("endurance_difficulty_increased".Key()));
            }
        }

        private void SetBattleButton()
        {
            battleButton.interactable = !RootController.Instance.EnduranceController.Completed;
        }

        private void TryGiveTierRewards()
        {
            var controller = RootController.Instance.EnduranceController;
            if (controller.HasIncreasedTiers)
            {
                // The int returned by HasGivenTierRewardsForTier is passed as the tier whose
                // completion the presenter animates.
                StartCoroutine(GiveTierRewards(EnduranceController.HasGivenTierRewardsForTier()));
            }
        }

        private IEnumerator GiveTierRewards(int tier)
        {
            _isGivingRewards = true;
            // With raycast blocking off, nothing under this canvas group receives clicks until the
            // presenter's FinishTier coroutine completes.
            canvasGroup.blocksRaycasts = false;
            yield return tiersPresenter.FinishTier(tier);
            _isGivingRewards = false;
            canvasGroup.blocksRaycasts = true;
        }

        private void SetResetButton()
        {
            var resetCost = EnduranceController.ResetCost;
            bool expired = EnduranceController.TimeRemaining.TotalSeconds <= 0;
            bool freeReset = resetCost <= 0;
            bool canAffordReset = resetCost <= RootController.Instance.Player.Diamonds;
            // Both reset buttons become interactable only once the current tier index is above
            // zero, and the paid one also needs enough diamonds.
            bool tierMaximum = EnduranceController.CurrentTierIndex > 0;

            // Exactly one reset button is visible: the free one when time has run out or the cost
            // is zero or less, the paid one otherwise.
            resetFreeButton.gameObject.SetActive(expired || freeReset);
            resetFreeButton.interactable = tierMaximum;

            resetPaidButton.gameObject.SetActive(!expired && !freeReset);
            resetPaidButton.interactable = tierMaximum && canAffordReset;

            resetPaidCostText.SetOriginalText(Localization.Integer(EnduranceController.ResetCost));
        }

        private void SetTimeLeft(TimeSpan timeSpan)
        {
            // get rid of fractions of a second
            int seconds = Mathf.Max(0, Mathf.RoundToInt((float)timeSpan.TotalSeconds));

            // Rounding happens first, so 59.6 s becomes 60 and a negative span becomes 0. Units
            // are then peeled off largest first: 90061 s gives 1 day, the remaining 3661 gives 1
            // hour, and 61 leaves 1 minute and 1 second.
            int days = seconds / DayInSeconds;
            seconds -= days * DayInSeconds;

            int hours = seconds / HourInSeconds;
            seconds -= hours * HourInSeconds;

            int minutes = seconds / MinuteInSeconds;
            seconds -= minutes * MinuteInSeconds;

            string key1, key2;
            int rest1, rest2;
            // Only the two largest units are shown, picked by the first nonzero unit among days
            // and hours. So 90061 s shows 1 day 1 hour, 3725 s shows 1 hour 2 minutes, and
            // anything under an hour shows minutes and seconds, down to 0 and 0.
            if (days > 0)
            {
                key1 = DaysKey;
                rest1 = days;
                key2 = HoursKey;
                rest2 = hours;
            }
            else if (hours > 0)
            {
                key1 = HoursKey;
                rest1 = hours;
                key2 = MinutesKey;
                rest2 = minutes;
            }
            else
            {
                key1 = MinutesKey;
                rest1 = minutes;
                key2 = SecondsKey;
                rest2 = seconds;
            }

            // Each unit gets a plural-aware key for its count before both are inserted into one
            // template.
            timeLeft.SetOriginalText("ends_in_days_hours_OR_hours_minutes_OR_minutes_seconds".Key().Format(
                Localization.PluralKey(key1, rest1).Format(Localization.Integer(rest1)),
                Localization.PluralKey(key2, rest2).Format(Localization.Integer(rest2))
                ));
        }

        private void StartUpdatingTimeLeft()
        {
            // Before the run has started, no loop runs; StopUpdatingTimeLeft still draws the
            // countdown and reset buttons once.
            if (!EnduranceController.HasStarted)
            {
                StopUpdatingTimeLeft();
                return;
            }
            // Prevents a second loop when the view is shown again while one is already running.
            if (_timeLeftUpdateRoutine != null)
            {
                return;
            }
            _timeLeftUpdateRoutine = StartCoroutine(UpdateTimeLeft());
        }

        private void StopUpdatingTimeLeft()
        {
            if (_timeLeftUpdateRoutine != null)
            {
                StopCoroutine(_timeLeftUpdateRoutine);
                _timeLeftUpdateRoutine = null;
            }
            // One more refresh after stopping, so the texts and buttons show the latest state even
            // with no loop running.
            UpdateTimePassed();
        }

        private IEnumerator UpdateTimeLeft()
        {
            while (true)
            {
                UpdateTimePassed();
                // WaitForSeconds counts scaled game time, and the loop ends only through
                // StopCoroutine.
                yield return new WaitForSeconds(1);
            }
        }

        private void UpdateTimePassed()
        {
            SetTimeLeft(EnduranceController.TimeRemaining);
            SetResetButton();
        }
    }
}
