/*
 * Shows the totals of a list of rewards, the coin and diamond sums and how many card packs and
 * cards it holds, as counted by the Reward list extensions; OK only hides the alert.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows the rewards the player was given for the tournaments they finished.
    /// </summary>
    public class TournamentRewardsAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI coins = null;
        [SerializeField] private TextMeshProUGUI diamonds = null;
        [SerializeField] private TextMeshProUGUI cardPacks = null;
        [SerializeField] private TextMeshProUGUI cards = null;

        /// <summary>
        /// Each call sets all four texts anew, so only the last list given is shown.
        /// </summary>
        public void SetData(List<Reward> rewards)
        {
            coins.SetOriginalText(Local.Integer(rewards.TotalCoinReward()));
            diamonds.SetOriginalText(Local.Integer(rewards.TotalDiamondReward()));
            cardPacks.SetOriginalText(Local.Integer(rewards.CardPackRewards().Count));
            cards.SetOriginalText(Local.Integer(rewards.CardRewards().Count));
        }

        public void OnOkClicked()
        {
            Hide();
        }
    }
}
