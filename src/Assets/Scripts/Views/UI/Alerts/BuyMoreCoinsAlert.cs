using System;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    /// <summary>
    /// Tells the player how many coins they lack for what they want, and takes them to the shop's coins.
    /// </summary>
    public class BuyMoreCoinsAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI message = null;
        [SerializeField] private TextMeshProUGUI coinsNeeded = null;

        public event Action GotoShopEvent;

        public void SetData(int coinsCost)
        {
            message.SetOriginalText(Local.Key("you_need_more_coins"));
            coinsNeeded.SetOriginalText(Local.Integer(coinsCost - RootController.Instance.Player.Coins));
        }

        public void OnGotoShopClicked()
        {
            GotoShopEvent.Fire();
            ShopViewController.GotoCoinSection();
            Hide();
        }

        public void OnCloseClicked()
        {
            Hide();
        }
    }
}
