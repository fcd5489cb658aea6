using System;
using IXBERO.Localization;
using UnityEngine;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// The diamonds for real money, as the store names and prices them.
    /// </summary>
    public class IapShopItemPresenterList : ShopItemPresenterList<IAPShopItem>
    {
        [SerializeField] private Sprite diamondsSprite;

        protected override void SetItem(ShopItemPresenter presenter, IAPShopItem item, Action<ShopItem> onClick)
        {
            var product = item.Product;
            presenter.SetData(item, diamondsSprite, Localization.Integer(product.DiamondsAmount), Localization.Literal(product.StoreProduct.FormattedPrice), onClick);
        }
    }
}
