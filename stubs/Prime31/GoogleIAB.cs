// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase) and its cross-platform
// IAP front (IAP, IAPProduct). It answers unpaid: billing is not supported, no product is offered and every purchase fails,
// unless a test's own call sets GoogleIAB.TestStore to the products a paying store sells.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId, title, description, price, currencyCode;
	}

	public class GooglePurchase
	{
		public string orderId, productId, originalJson, signature;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void OnBilling(bool supported)
		{
			if (supported && billingSupportedEvent != null)
				billingSupportedEvent();
			else if (!supported && billingNotSupportedEvent != null)
				billingNotSupportedEvent("Billing service unavailable on device");
		}

		internal static void OnPurchase(GooglePurchase purchase, string error, int response)
		{
			if (purchase != null && purchaseSucceededEvent != null)
				purchaseSucceededEvent(purchase);
			else if (purchase == null && purchaseFailedEvent != null)
				purchaseFailedEvent(error, response);
		}

		internal static void OnConsume(GooglePurchase purchase, string error)
		{
			if (purchase != null && consumePurchaseSucceededEvent != null)
				consumePurchaseSucceededEvent(purchase);
			else if (purchase == null && consumePurchaseFailedEvent != null)
				consumePurchaseFailedEvent(error);
		}
	}

	public static class GoogleIAB
	{
		/// <summary>Test hook: null (the default) is a device without billing; a list is a store that sells and is paid for these products.</summary>
		public static List<IAPProduct> TestStore;

		static readonly Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();
		static int _orders;

		public static void consumeProduct(string productId)
		{
			GooglePurchase purchase;
			if (_owned.TryGetValue(productId, out purchase))
				_owned.Remove(productId);
			GoogleIABManager.OnConsume(purchase, "Item not owned: " + productId);
		}

		/// <summary>Buys a product and keeps it owned until it is consumed; answers the error, or null once paid.</summary>
		internal static string Purchase(string productId)
		{
			if (TestStore == null)
				return Fail("Billing service unavailable on device", 3);
			if (_owned.ContainsKey(productId))
				return Fail("Item already owned", 7);
			if (!TestStore.Exists(p => p.productId == productId))
				return Fail("Item unavailable", 4);

			string orderId = "GPA.standin-" + (++_orders);
			GooglePurchase purchase = new GooglePurchase { orderId = orderId, productId = productId, signature = string.Empty,
				originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\"}" };
			_owned[productId] = purchase;
			GoogleIABManager.OnPurchase(purchase, null, 0);
			return null;
		}

		static string Fail(string error, int response)
		{
			GoogleIABManager.OnPurchase(null, error, response);
			return error;
		}
	}

	public static class IAP
	{
		public static void init(string androidPublicKey)
		{
			GoogleIABManager.OnBilling(GoogleIAB.TestStore != null);
		}

		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			List<IAPProduct> products = GoogleIAB.TestStore == null
				? new List<IAPProduct>()
				: GoogleIAB.TestStore.FindAll(p => Array.IndexOf(androidSkus, p.productId) >= 0);
			if (completionHandler != null)
				completionHandler(products);
		}

		public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
		{
			string error = GoogleIAB.Purchase(productId);
			if (error == null)
				GoogleIAB.consumeProduct(productId);
			if (completionHandler != null)
				completionHandler(error == null, error);
		}
	}
}
