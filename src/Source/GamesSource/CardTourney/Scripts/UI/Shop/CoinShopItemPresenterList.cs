/*
 * Fills each coin offer tile with the shared coins sprite, the coin amount as its title and the
 * diamond cost as its price, both formatted as integers.
 */
using System;
using IXBERO.Localization;
using UnityEngine;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// The coins for diamonds.
    /// </summary>
    public class CoinShopItemPresenterList : ShopItemPresenterList<CoinShopItem>
    {
        [SerializeField] private Sprite coinsSprite;

        protected override void SetItem(ShopItemPresenter presenter, CoinShopItem item, Action<ShopItem> onClick)
        {
            presenter.SetData(item, coinsSprite, Localization.Integer(item.CoinsAmount), Localization.Integer(item.DiamondCost), onClick);
        }
    }
}
