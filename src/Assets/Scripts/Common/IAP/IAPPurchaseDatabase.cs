using System.Collections.Generic;
using IXBERO.Storage;

namespace MELROREN.IAP
{
    /// <summary>
    /// The store purchases made on this device (Purchases storage, saved at once): an order stays recorded as unconsumed until
    /// what it bought has been handed to the player.
    /// </summary>
    public static class IAPPurchaseDatabase
    {
        private const string UnconsumedOrdersKey = "UnconsumedOrders";

        public static void AddPurchase(string orderId, string productId)
        {
            UnconsumedOrders[orderId] = productId;
            Storage.Get(StorageLifecycle.Purchases).Save();
        }

        public static void MarkPurchaseAsConsumed(string orderId)
        {
            UnconsumedOrders.Remove(orderId);
            Storage.Get(StorageLifecycle.Purchases).Save();
        }

        private static Dictionary<string, object> UnconsumedOrders
        {
            get { return StorageHelpers.SubDictionary.GetOrCreate(Storage.Get(StorageLifecycle.Purchases).Root, UnconsumedOrdersKey); }
        }
    }
}
