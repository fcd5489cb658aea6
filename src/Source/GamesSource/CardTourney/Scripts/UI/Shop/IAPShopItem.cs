using MELROREN.IAP;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// A product of the store, bought with real money.
    /// </summary>
    public class IAPShopItem : ShopItem
    {
        public IAPShopItem(MELRORENStoreProduct product)
        {
            Product = product;
        }

        public MELRORENStoreProduct Product { get; private set; }
    }
}
