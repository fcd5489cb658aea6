using MELROREN.IAP;
using MELROREN.Properties;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// Something the shop sells: a card pack or coins for diamonds, diamonds for real money, or a card of the day for coins.
    /// </summary>
    public abstract class ShopItem
    {
        public static CardPackShopItem CreateCardPackItem(CardPackProperties properties)
        {
            return new CardPackShopItem(properties);
        }

        public static CoinShopItem CreateCoinsItem(long diamondCost, long coinsAmount)
        {
            return new CoinShopItem(diamondCost, coinsAmount);
        }

        public static IAPShopItem CreateIAPItem(MELRORENStoreProduct product)
        {
            return new IAPShopItem(product);
        }
    }
}
