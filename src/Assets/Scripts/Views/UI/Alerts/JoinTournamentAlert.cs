/*
 * Lets the player pay coins to enter the current tournament. SetButtons shows either the
 * enough-coins or the insufficient-coins button with the entry cost. GetTournament checks that a
 * tournament exists, is available and is not yet entered, and closes the alert otherwise. With
 * enough coins, OnActionButtonClicked shows a spinner and calls EnterTournament; without, it opens
 * BuyMoreCoinsAlert and reacts when that alert hides or sends the player to the shop.
 */
using System;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Track;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    public class JoinTournamentAlert : Alert
    {
        [SerializeField]
        [Header("Button content")]
        private GameObject enoughCoinsButton = null;
        [SerializeField] private TextMeshProUGUI enoughCoinsCost = null;

        [SerializeField] private GameObject insufficientCoinsButton = null;
        [SerializeField] private TextMeshProUGUI insufficientCoinsCost = null;

        [SerializeField]
        [Header("Busy waiting")]
        private GameObject spinner = null;

        /// <summary>
        /// Not cancellable, so only this alert's own buttons close it.
        /// </summary>
        public override bool Cancellable { get { return false; } }

        public void Initialize()
        {
            SetButtons();
        }

        #region Click Handlers
        public void OnCloseButtonClicked()
        {
            Close();
        }

        public void OnActionButtonClicked()
        {
            Tournament tournament = GetTournament();
            // GetTournament has already closed the alert when it returns null.
            if (tournament == null) return;

            if (HasEnoughCoins(tournament))
            {
                spinner.SetActive(true);
                var player = RootController.Instance.Player;

                RootController.Instance.GameSparksControllerGame.TournamentController.EnterTournament(player, (result) =>
                {
                    // The spinner is hidden whatever the result is.
                    spinner.SetActive(false);

                    if (result.Success)
                    {
                        MonoBehaviourSingleton<Tracking>.Instance.TrackEvent(
                            new EventBuilder(EventIDs.TournamentEntered).WithValue(tournament.EntryCostCoins));

                        // Coins are deducted locally only after the callback reports success.
                        player.SpendCoins(tournament.EntryCostCoins);
                        
                        AlertController.Instance.Show<GenericAlert>(
                            (alert) =>
                            {
                                alert.ConfigureAsSingleButtonAlert(Local.Key("tournament_welcome_message"), 
                                                                   Local.Key("tournament_welcome_ok_button"),
                                                                   null);
                            });
                    }
                    else
                    {
                        AlertController.Instance.Show<GenericAlert>(
                            (alert) =>
                            {
                                alert.LookLikeOkAlert(Local.Key("ALDEFEN_ERROR"), null);
                            });
                    }

                    // Closes after both success and failure, behind the follow-up alert.
                    Close();
                });
            }
            else
            {
                AlertController.Instance.Show<BuyMoreCoinsAlert>(
                (alert) =>
                {
                    alert.SetData(tournament.EntryCostCoins);

                    // Declared as null first so each lambda can refer to both delegates when
                    // unsubscribing.
                    Alert.HiddenEventHandler onHidden = null;
                    Action onGotoShop = null;

                    onHidden = (buyAlert) =>
                    {
                        // Both handlers are removed whichever fires first, so neither runs again
                        // for this buy alert.
                        alert.HiddenEvent -= onHidden;
                        alert.GotoShopEvent -= onGotoShop;

                        // Refreshes the buttons because the coin balance may have changed while
                        // the buy alert was open.
                        SetButtons();
                    };

                    onGotoShop = () =>
                    {
                        alert.HiddenEvent -= onHidden;
                        alert.GotoShopEvent -= onGotoShop;

                        // Going to the shop closes this alert as well.
                        Close();
                    };

                    alert.HiddenEvent += onHidden;
                    alert.GotoShopEvent += onGotoShop;
                });
            }
        }
        #endregion

        private void Close()
        {
            spinner.SetActive(false);
            Hide();
        }

        private Tournament GetTournament()
        {
            var tournament = RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament;
            // An entered tournament counts as unusable, so the alert closes instead of offering
            // entry again.
            if (tournament == null || !tournament.IsAvailable || tournament.Entered)
            {
                Close();
                return null;
            }

            return tournament;
        }

        private bool HasEnoughCoins(Tournament tournament)
        {
            // Equality counts as enough: 100 coins against a cost of 100 passes.
            return (RootController.Instance.Player.Coins >= tournament.EntryCostCoins);
        }

        private void SetButtons()
        {
            var tournament = GetTournament();
            if (tournament == null) return;

            bool hasEnoughCoins = HasEnoughCoins(tournament);

            // Only the cost label of the button about to be shown is updated.
            var text = hasEnoughCoins ? enoughCoinsCost : insufficientCoinsCost;
            text.SetOriginalText(Local.Integer(tournament.EntryCostCoins));

            enoughCoinsButton.SetActive(hasEnoughCoins);
            insufficientCoinsButton.SetActive(!hasEnoughCoins);
        }
    }
}
