/*
 * Wraps a StoreProduct and reads a diamond amount from its dot-separated identifier.
 */
namespace MELROREN.IAP
{
    /// <summary>
    /// A store product of the game, whose identifier tells what it holds: "com.game.diamonds.350" holds 350 diamonds.
    /// </summary>
    public class MELRORENStoreProduct
    {
        private const string DiamondsIdentifier = "diamonds";

        public MELRORENStoreProduct(StoreProduct storeProduct)
        {
            StoreProduct = storeProduct;
        }

        public StoreProduct StoreProduct { get; private set; }

        public bool ContainsDiamonds
        {
            get
            {
                string[] splitId = StoreProduct.Identifier.Split('.');
                // Requires exactly four dot-separated parts with "diamonds" as the third.
                // "com.game.diamonds" and "a.b.c.diamonds.5" do not count.
                return splitId.Length == 4 && splitId[2] == DiamondsIdentifier;
            }
        }

        public long DiamondsAmount
        {
            get
            {
                long amount;
                // "com.game.diamonds.350" gives 350. A fourth part that is not a whole number,
                // such as "350x", gives 0.
                return ContainsDiamonds && long.TryParse(StoreProduct.Identifier.Split('.')[3], out amount) ? amount : 0;
            }
        }
    }
}
