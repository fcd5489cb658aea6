/*
 * Lets the player buy copies of one card from the shop in three amounts: one, five, or exactly the
 * number still needed for the card's next level. SetData looks up the player's card for the shop
 * item, replaces the card preview, and calls UpdateContent. UpdateContent prices each button
 * through the item's CoinCost and wires its click. A click sets the item's AmountType and hands
 * the amount and cost to the caller's callback, which is where the purchase itself happens.
 */
using System;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.UI.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class PurchaseCardAlert : Alert
    {
        [SerializeField, Header("Alert content")] private TextMeshProUGUI cardNameText;
        [SerializeField] private TextMeshProUGUI cardRarityText;
        [SerializeField] private UIBareCardPresenter plainCardPrefab;
        [SerializeField] private Transform cardRoot;
        [SerializeField] private PriceColors priceColors;

        [SerializeField, Header("Button content")] private Button buyOneButton;
        [SerializeField] private TextMeshProUGUI buyOneButtonCostText;
        [SerializeField] private Button buyFiveButton;
        [SerializeField] private TextMeshProUGUI buyFiveButtoncostText;
        [SerializeField] private GameObject neededForUpgradeRoot;
        [SerializeField] private Button buyXButton;
        [SerializeField] private TextMeshProUGUI buyXButtonCostText;
        [SerializeField] private TextMeshProUGUI buyXButtonAmountText;

        private CardShopItem _item;
        private Action<long, long> _onClickCallback;
        private Model.PlayerCard _card;
        private UIBareCardPresenter _presenter;
        private long _cardsNeeded;

        public void SetData(CardShopItem item, Action<long, long> onClickCallback)
        {
            _item = item;
            _onClickCallback = onClickCallback;

            _card = RootController.Instance.Player.GetCardByName(item.CardName);
            if (_card == null)
            {
                // The card must already be in the player's collection; otherwise SetData throws
                // before building any preview.
                throw new NullReferenceException($"The card ('{item.CardName}') is not available in the collection");
            }

            if (_presenter != null)
            {
                // Destroying the previous preview keeps repeated SetData calls from stacking card
                // instances under cardRoot.
                Destroy(_presenter.gameObject);
            }

            _presenter = Instantiate(plainCardPrefab);
            _presenter.transform.SetParent(cardRoot, false);

            _presenter.SetCard(_card);

            UpdateContent();
        }

        public void UpdateContent()
        {
            // Example: required progress 10 and progress 4 give 6 cards needed, so the third
            // button buys 6 for CoinCost(6). At 0 or below, the upgrade section is hidden.
            _cardsNeeded = _card.RequiredProgressForNextLevel - _card.Progress;
            Color rarityColor = GlobalUIColors.GetRarityColor(_card.Rarity);

            // Rarity title
            cardNameText.SetOriginalText(
                CalrofenLocalizations.GetCardName(_card.Properties), 
                adaptSizeFirst: true, 
                forceUpdate: true);
            cardRarityText.SetOriginalText(
                Localization.Format(
                    "{0}: {1}",
                    Localization.Key("card_rarity"),
                    Localization.Colored(rarityColor,
                        CalrofenLocalizations.GetRarity(_card.Rarity))),
                adaptSizeFirst: true,
                forceUpdate: true);

            SetButton(buyOneButton, buyOneButtonCostText,
                1,
                _item.CoinCost(1),
                CardShopItem.PurchaseAmountType.One,
                _onClickCallback);
            SetButton(buyFiveButton, buyFiveButtoncostText,
                5,
                _item.CoinCost(5),
                CardShopItem.PurchaseAmountType.Five,
                _onClickCallback);
            // The long count is cast to int for CoinCost, while the button's callback still
            // receives the long value.
            SetButton(buyXButton, buyXButtonCostText,
                _cardsNeeded,
                _item.CoinCost((int) _cardsNeeded),
                CardShopItem.PurchaseAmountType.Upgrade,
                _onClickCallback);

            buyXButtonAmountText.SetOriginalText(Localization.Format(
                        Localization.Key("number_of_times_some_item"),
                        Localization.Literal(string.Empty),
                        Localization.Integer(_cardsNeeded)),
                    adaptSizeFirst: true,
                    forceUpdate: true);

            neededForUpgradeRoot.SetActive(_cardsNeeded > 0);
        }

        private void SetButton(
            Button button,
            TextMeshProUGUI text,
            long amount,
            long cost,
            CardShopItem.PurchaseAmountType type,
            Action<long, long> callback)
        {
            text.SetOriginalText(Localization.Integer(cost),
                adaptSizeFirst: true,
                forceUpdate: true);

            // The price turns to the insufficient colour when coins are below the cost, for
            // example 90 coins against 100; the button itself stays clickable.
            text.color = RootController.Instance.Player.Coins >= cost ?
                priceColors.normalPriceColor :
                priceColors.insufficientFundsPriceColor;

            // Listeners are cleared so each UpdateContent leaves one handler per button. The
            // amount and cost are captured now, so UpdateContent must run again to reprice after
            // card progress changes or to recolour after coins change.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                _item.AmountType = type;
                callback(amount, cost);
            });
        }
    }
}
