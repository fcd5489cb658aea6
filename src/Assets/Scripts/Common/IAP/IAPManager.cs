using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.MELROREN;
using Prime31;

namespace MELROREN.IAP
{
    /// <summary>
    /// The game's in-app purchases through the platform's store (Google Play): the products of the pricepoints with their
    /// prices, and buying one. A product's price is the default pricepoint until the store tells its own.
    /// </summary>
    public class IAPManager : MonoBehaviourSingleton<IAPManager>
    {
        /// <summary>
        /// How a purchase ended.
        /// </summary>
        public class PurchaseResult
        {
            public PurchaseResult(bool success, string orderId, StoreProduct product)
            {
                Success = success;
                OrderId = orderId;
                Product = product;
            }

            public bool Success { get; private set; }
            public string OrderId { get; private set; }
            public StoreProduct Product { get; private set; }
        }

        private IIAP _iap;
        private Dictionary<string, double> _defaultPricepoints = new Dictionary<string, double>();

        protected override void Awake()
        {
            base.Awake();
            _iap = new PlayStoreIAP();
            _iap.init(AppData.ANDROID_PUBLIC_KEY);
        }

        /// <summary>The products to offer (their identifiers) with their prices until the store tells its own.</summary>
        public void SetDefaultPricepoints(Dictionary<string, double> pricepoints)
        {
            _defaultPricepoints = pricepoints;
        }

        /// <summary>The products that the store sells; none if the device can't pay through the store.</summary>
        public void GetIAPList(Action<StoreProduct[]> callback)
        {
            _iap.GetBillingSupported(supported =>
            {
                if (!supported)
                {
                    callback(new StoreProduct[0]);
                    return;
                }

                string[] skus = new List<string>(_defaultPricepoints.Keys).ToArray();
                _iap.requestProductData(skus, skus, products => callback(products.ConvertAll(ToStoreProduct).ToArray()));
            });
        }

        public void PurchaseProduct(StoreProduct product, Action<PurchaseResult> callback)
        {
            _iap.purchaseConsumableProduct(product.Identifier,
                (success, error, orderId) => callback(new PurchaseResult(success, orderId, product)));
        }

        private StoreProduct ToStoreProduct(IAPProduct product)
        {
            double price;
            if (!double.TryParse(product.price, NumberStyles.Float, CultureInfo.InvariantCulture, out price))
            {
                _defaultPricepoints.TryGetValue(product.productId, out price);
            }

            return new StoreProduct(new Dictionary<string, object>
            {
                { StoreProduct.IdentifierKey, product.productId },
                { StoreProduct.TitleKey, product.title },
                { StoreProduct.DescriptionKey, product.description },
                { StoreProduct.PriceKey, price },
                { StoreProduct.CurrencyCodeKey, product.currencyCode },
                { StoreProduct.FormattedPriceKey, product.price }
            });
        }
    }
}
