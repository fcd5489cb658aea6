/*
 * Holds an offer of a coin amount for a diamond price, both fixed when it is built.
 */
namespace MELROREN.UI.Shop
{
    /// <summary>
    /// Coins for diamonds.
    /// </summary>
    public class CoinShopItem : ShopItem
    {
        public CoinShopItem(long diamondCost, long coinsAmount)
        {
            DiamondCost = diamondCost;
            CoinsAmount = coinsAmount;
        }

        public long DiamondCost { get; private set; }

        public long CoinsAmount { get; private set; }
    }
}
