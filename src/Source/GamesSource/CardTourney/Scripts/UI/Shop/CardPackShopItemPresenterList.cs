using System;
using IXBERO.Localization;
using MELROREN.CardPacks;
using MELROREN.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// The card packs for diamonds, a horizontal list that also holds the free packs: the timed free pack and the pack
    /// won by victories, each claimed with a click once available.
    /// </summary>
    public class CardPackShopItemPresenterList : ShopItemPresenterList<CardPackShopItem>
    {
        [SerializeField] private CardPackImages cardPackImages;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private ScrollToPosition scrollToPosition;

        [SerializeField, Header("Free packs")] private RectTransform freePackTile;
        [SerializeField] private TextMeshProUGUI freePackText;
        [SerializeField] private RectTransform victoryPackTile;
        [SerializeField] private TextMeshProUGUI victoryPackText;

        protected override void SetItem(ShopItemPresenter presenter, CardPackShopItem item, Action<ShopItem> onClick)
        {
            presenter.SetData(item, cardPackImages.GetSmallSprite(item.CardPackType), CalrofenLocalizations.GetCardPackName(item.CardPackType),
                Localization.Integer(item.DiamondsCost), onClick);
        }

        /// <summary>
        /// Shows the free packs' state and scrolls to one that can be claimed.
        /// </summary>
        public void TryShowFreePacks()
        {
            var controller = RootController.Instance.CardPackController;
            UpdateFreePacks();

            if (controller.FreePackAvailable)
            {
                scrollToPosition.ScrollTo(freePackTile);
            }
            else if (controller.VictoriesPackAvailable)
            {
                scrollToPosition.ScrollTo(victoryPackTile);
            }
        }

        public void ResetScrollPosition()
        {
            scrollRect.horizontalNormalizedPosition = 0f;
        }

        public void OnFreePackClicked()
        {
            RootController.Instance.CardPackController.ClaimFreeTimedPack();
            UpdateFreePacks();
        }

        public void OnVictoryPackClicked()
        {
            RootController.Instance.CardPackController.ClaimFreeVictoryPack();
            UpdateFreePacks();
        }

        private void UpdateFreePacks()
        {
            CardPackRootController controller = RootController.Instance.CardPackController;

            freePackText.SetOriginalText(controller.FreePackAvailable
                ? Localization.Key("open")
                : Localization.TimeSpan(controller.FreePackAvailableTimeStamp - DateTime.UtcNow));
            victoryPackText.SetOriginalText(Localization.Format(Localization.Key("progress"),
                Localization.Integer(controller.BattleWinAwards), Localization.Integer(controller.BattleWinsForFreePack)));
        }
    }
}
