using System;
using IXBERO.Localization;
using MELROREN.Controller;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// The cards of the day for coins: each tile shows the card with the player's progress on it.
    /// </summary>
    public class CardShopItemPresenterList : ShopItemPresenterList<CardShopItem>
    {
        protected override void SetItem(ShopItemPresenter presenter, CardShopItem item, Action<ShopItem> onClick)
        {
            var card = RootController.Instance.Player.GetCardByName(item.CardName);
            presenter.GetComponent<ShopCardPresenter>().SetCard(card);
            presenter.SetData(item, RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.Properties.SpriteIdentifier),
                CalrofenLocalizations.GetCardName(card.Properties), Localization.Integer(item.CoinCost(1)), onClick);
        }
    }
}
