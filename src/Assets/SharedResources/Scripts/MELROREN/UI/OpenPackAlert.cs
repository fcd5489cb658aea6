/*
 * Shows one card pack's details and offers to start unlocking it, speed it up with diamonds, or
 * speed it up for free after a rewarded video. SetData stores the pack promise and records whether
 * this pack or another slot is already unlocking. It then starts a coroutine that calls UpdateData
 * once a second to refresh the text, the timer and which buttons are visible. The action and video
 * paths stop that refresh, and the video path runs an animated countdown that ends in
 * SpeedUpPackFree. Close stops both coroutines before hiding, and the alert cannot be cancelled,
 * so it is left only through its own buttons.
 */
using System;
using System.Collections;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class OpenPackAlert : Alert
    {
        /// <summary>
        /// Seconds between refreshes, and also the length handed to the countdown number animation.
        /// </summary>
        private const float CountDownTime = 1f;
        private const float ScaleAnimationDelay = 0.2f;
        private const float ScaleAnimationDuration = 0.3f;

        [SerializeField, Header("Alert content")] private TextMeshProUGUI battlegroundName;
        [SerializeField] private TextMeshProUGUI cardPackName;
        [SerializeField] private Image cardPackImage;
        [SerializeField] private TextMeshProUGUI message;
        [SerializeField] private TextMeshProUGUI timerText;
        [SerializeField] private NumberChangeAnimator numberChangeAnimator;
        [SerializeField] private Tweener scaleUpAnimation;
        [SerializeField] private Tweener scaleDownAnimation;

        [SerializeField, Header("Button content")] private Button enoughDiamondsButton;
        [SerializeField] private TextMeshProUGUI enoughDiamondsCost;
        [SerializeField] private Button insufficientDiamondsButton;
        [SerializeField] private TextMeshProUGUI insufficientDiamondsCost;
        [SerializeField] private Button unlockButton;
        [SerializeField] private Button upspeedButton;
        [SerializeField] private Button closeButton;

        [SerializeField, Header("UI constants")] private CardPackImages cardPackImages;

        private CardPackPromise _promise;
        /// <summary>
        /// Both flags are captured once in SetData; _isUnlockingOther is true only when this pack
        /// is not unlocking but some slot is, and either flag routes the action button to the
        /// speed-up branch.
        /// </summary>
        private bool _isUnlocking;
        private bool _isUnlockingOther;
        /// <summary>
        /// Handles kept so each coroutine can be stopped later; a null handle means that coroutine
        /// is not running.
        /// </summary>
        private IEnumerator _updateRoutine;
        private IEnumerator _countdownRoutine;
        private IEnumerator _scaleRoutine;

        public override bool Cancellable => false;

        public void SetData(CardPackPromise promise)
        {
            _promise = promise;
            _isUnlocking = _promise.IsUnlocking;
            _isUnlockingOther = false;
            if (!_isUnlocking)
            {
                _isUnlockingOther = RootController.Instance.CardPackController.IsUnlockingSomeSlot;
            }

            // Restarting stops any refresh left from an earlier SetData first, so only one refresh
            // loop runs.
            StartPeriodicUpdateRoutine();
        }

        // Events

        public void OnCloseButtonClicked()
        {
            Close();
        }

        public void OnActionButtonClicked()
        {
            CardPackRootController cardPackController = RootController.Instance.CardPackController;
            // Stopped up front so a refresh cannot redraw or re-enable buttons while the action is
            // handled; the go-back path below restarts it.
            StopPeriodicUpdateRoutine();
            if (_isUnlocking || _isUnlockingOther)
            {
                // A false return keeps this alert open behind the store prompt instead of closing
                // it.
                if (cardPackController.SpeedUpPack(_promise.OccupiedSlotIndex))
                {
                    Close();
                }
                else
                {
                    // Not enough diamonds
                    AlertController.Instance.Show<GenericAlert>(genericAlert =>
                    {
                        genericAlert.ConfigureAsSingleButtonAlert(
                            Localization.Key("get_more_diamonds_in_the_store"),
                            Localization.Key("visit_the_store"),
                            () =>
                            {
                                // Go to shop
                                ShopViewController.GotoDiamondSection();
                                genericAlert.Hide();
                                Close();
                            },
                            () =>
                            {
                                // Go back
                                genericAlert.Hide();
                                StartPeriodicUpdateRoutine();
                            });

                        // The prompt can be left only through its close button or the two actions,
                        // not by cancelling.
                        genericAlert.Cancellable = false;
                        genericAlert.CloseButtonEnabled = true;
                    });
                }
            }
            else
            {
                // With no unlock in progress, the action starts unlocking this pack's slot and
                // closes.
                cardPackController.StartOpeningSlot(_promise.OccupiedSlotIndex);
                Close();
            }
        }

        public void OnUpspeedButtonClicked()
        {
            // The buttons stay disabled while the video plays; if the video is not completed, the
            // still-running refresh sets them interactable again on its next tick.
            DisableButtons();
            RootController.Instance.VideoAdController.PlayVideo(OnVideoWatched);
        }

        private void OnVideoWatched(bool complete)
        {
            if (!complete)
            {
                return;
            }

            TimeSpan timeLeft = _promise.TimeLeft;
            // The countdown runs from the remaining time in minutes down to zero; for example, 90
            // minutes left counts from 90 to 0.
            StartCoroutine(_countdownRoutine = FreeSpeedUpAnimation((float) timeLeft.TotalMinutes));
        }

        private void Close()
        {
            StopPeriodicUpdateRoutine();
            StopSpeedUpCountDownTimer();
            Hide();
        }

        private void UpdateData()
        {
            // Updating text
            battlegroundName.SetOriginalText(
                CalrofenLocalizations.GetBattlegroundName(_promise.FromBattleground),
                adaptSizeFirst: true,
                forceUpdate: true);
            cardPackName.SetOriginalText(
                CalrofenLocalizations.GetCardPackName(_promise.Type),
                adaptSizeFirst: true,
                forceUpdate: true);
            cardPackImage.sprite = cardPackImages.GetLargeSprite(_promise.Type);

            // Updating buttons

            bool hasEnoughDiamonds = false;
            bool doesNotHaveEnoughDiamonds = false;
            bool showUnlock = false;
            bool showUpspeed =
                _promise.CanUpspeed &&
                RootController.Instance.VideoAdController.CanPlayVideo;

            // When a pack is unlocking, exactly one of the two diamond buttons is shown; otherwise
            // only the unlock button is. Example: 40 diamonds against a cost of 50 shows the
            // insufficient button labelled 50.
            if (_isUnlocking || _isUnlockingOther)
            {
                bool canUpspeed = RootController.Instance.Player.Diamonds >= _promise.UpSpeedCostDiamonds;
                TextMeshProUGUI buttonText = canUpspeed ? enoughDiamondsCost : insufficientDiamondsCost;
                hasEnoughDiamonds = canUpspeed;
                doesNotHaveEnoughDiamonds = !canUpspeed;

                message.SetOriginalText(Localization.Key("unlock_now_question"),
                    adaptSizeFirst: true,
                    forceUpdate: true);

                buttonText.SetOriginalText(Localization.Integer(_promise.UpSpeedCostDiamonds),
                    adaptSizeFirst: true,
                    forceUpdate: true);
            }
            else
            {
                showUnlock = true;
                message.SetOriginalText(Localization.Key("start_unlocking_cardpack_question"),
                    adaptSizeFirst: true,
                    forceUpdate: true);
            }

            // Updating timer
            TimeSpan timeLeftSpan = _isUnlocking ? _promise.TimeLeft : _promise.Properties.OpeningTime;
            // The timer shows the time left only for this pack. If this pack is idle, even while
            // another slot unlocks, it shows the full opening time.
            timerText.SetOriginalText(Localization.TimeSpan(timeLeftSpan),
                adaptSizeFirst: true,
                forceUpdate: true);

            // Updating buttons
            closeButton.interactable = true;
            // Visibility and interactability are set together for each button, which also undoes
            // DisableButtons on every refresh.
            enoughDiamondsButton.gameObject.SetActive(hasEnoughDiamonds);
            enoughDiamondsButton.interactable = hasEnoughDiamonds;
            insufficientDiamondsButton.gameObject.SetActive(doesNotHaveEnoughDiamonds);
            insufficientDiamondsButton.interactable = doesNotHaveEnoughDiamonds;
            unlockButton.gameObject.SetActive(showUnlock);
            unlockButton.interactable = showUnlock;
            upspeedButton.gameObject.SetActive(showUpspeed);
            upspeedButton.interactable = showUpspeed;
        }

        private void DisableButtons()
        {
            upspeedButton.interactable = false;
            unlockButton.interactable = false;
            insufficientDiamondsButton.interactable = false;
            enoughDiamondsButton.interactable = false;
            closeButton.interactable = false;
        }

        private void StopPeriodicUpdateRoutine()
        {
            if (_updateRoutine != null)
            {
                StopCoroutine(_updateRoutine);
                _updateRoutine = null;
            }
        }

        private void StartPeriodicUpdateRoutine()
        {
            StopPeriodicUpdateRoutine();
            StartCoroutine(_updateRoutine = PeriodicUpdateRoutine());
        }

        private void StopSpeedUpCountDownTimer()
        {
            if (_countdownRoutine != null)
            {
                StopCoroutine(_countdownRoutine);
                _countdownRoutine = null;
            }

            if (_scaleRoutine != null)
            {
                StopCoroutine(_scaleRoutine);

                scaleUpAnimation.Stop();
                scaleDownAnimation.Stop();
                scaleUpAnimation.Reset();
                _scaleRoutine = null;
            }
        }

        private IEnumerator PeriodicUpdateRoutine()
        {
            while (true)
            {
                UpdateData();
                // Loops until stopped through _updateRoutine; the first refresh runs immediately,
                // then one follows every CountDownTime seconds.
                yield return new WaitForSeconds(CountDownTime);
            }
        }

        private IEnumerator FreeSpeedUpAnimation(float from)
        {
            // Stops the refresh so it cannot re-enable the buttons that DisableButtons turns off
            // below.
            StopPeriodicUpdateRoutine();

            numberChangeAnimator.SetNumberChange(from, 0f);
            DisableButtons();

            numberChangeAnimator.enabled = true;

            scaleUpAnimation.Play();
            // With Animate given CountDownTime, the sequence is a 0.3 s scale up, the 1 s count, a
            // 0.4 s pause and a 0.3 s scale down, roughly 2 s before the free speed-up is applied.
            yield return new WaitForSeconds(ScaleAnimationDuration);
            yield return numberChangeAnimator.Animate(CountDownTime);

            yield return new WaitForSeconds(0.4f);

            scaleDownAnimation.Play();
            yield return new WaitForSeconds(ScaleAnimationDuration);

            numberChangeAnimator.enabled = false;

            // Handles are cleared before Close, so StopSpeedUpCountDownTimer finds nothing to stop
            // and does not stop this coroutine while it is still executing.
            _scaleRoutine = null;
            _countdownRoutine = null;

            RootController.Instance.CardPackController.SpeedUpPackFree(_promise.OccupiedSlotIndex);
            Close();
        }
    }
}
