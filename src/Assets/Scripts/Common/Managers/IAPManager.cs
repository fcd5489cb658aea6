/*
 * Wraps Prime31's Google billing calls behind IIAP. init attaches three handlers to
 * GoogleIABManager events and then starts Prime31.IAP. The two billing handlers set the flags that
 * GetBillingSupported reads, and the purchase handler records every successful purchase that has
 * an order id in IAPPurchaseDatabase and IAPValidationManager. Purchases and the billing check
 * attach short-lived lambdas that remove themselves once a result arrives, so results come back
 * through events rather than return values.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

namespace MELROREN.IAP
{
	public class PlayStoreIAP : IIAP
	{
		private bool isInitialized;
		private bool isBillingSupported = true;

		public PlayStoreIAP()
		{

		}

		/// <summary>
		/// Handlers are attached before Prime31.IAP.init so that billing events raised during
		/// initialization reach them, and each call to init attaches them again.
		/// </summary>
		public void init(string androidPublicKey)
		{
			// Listen to initialization event
			GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;

			GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;

			Prime31.IAP.init(androidPublicKey);
		}

		public void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			Prime31.IAP.requestProductData(iosProductIdentifiers, androidSkus, completionHandler);
		}

		public void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
		{
			// Declared as null first so that each lambda can refer to all three when it
			// unsubscribes them.
			Action<GooglePurchase> OnPurchaseSuccess = null;
			Action<string> OnConsumeFailed = null;
			Action<string, int> OnPurchaseFailed = null;
			OnPurchaseSuccess = (purchase) =>
			{
				GoogleIABManager.consumePurchaseSucceededEvent -= OnPurchaseSuccess;
				GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
				GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
				// Success is taken from consumePurchaseSucceededEvent rather than
				// purchaseSucceededEvent, so the caller hears of a purchase only after it has been
				// consumed, and gets that purchase's order id.
				completionHandler(true, string.Empty, purchase.orderId);
			};

			OnConsumeFailed = (error) =>
			{
				GoogleIABManager.consumePurchaseSucceededEvent -= OnPurchaseSuccess;
				GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
				GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
				completionHandler(false, error, string.Empty);
			};

			OnPurchaseFailed = (error, id) =>
			{
				// On error code 7 the product is consumed and the whole purchase restarts with the
				// same completionHandler; this branch leaves its own three handlers attached while
				// the retry attaches a new set.
				if (id == 7)
				{
					GoogleIAB.consumeProduct(productId);
					purchaseConsumableProduct(productId, completionHandler);
				}
				else
				{
					GoogleIABManager.consumePurchaseSucceededEvent -= OnPurchaseSuccess;
					GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
					GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
					completionHandler(false, error, string.Empty);
				}
			};

			GoogleIABManager.consumePurchaseSucceededEvent += OnPurchaseSuccess;
			GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
			GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
			// The null completion handler means results arrive only through the events subscribed
			// above.
			Prime31.IAP.purchaseConsumableProduct(productId, null);
		}

		public void GetBillingSupported(Action<bool> callback)
		{
			// Once either billing event has fired, the cached answer is returned at once.
			if (isInitialized)
			{
				if (callback != null)
					callback(isBillingSupported);

				return;
			}

			Action onSupported = null;
			Action<string> onNotSupported = null;

			onSupported = () =>
			{
				GoogleIABManager.billingSupportedEvent -= onSupported;
				GoogleIABManager.billingNotSupportedEvent -= onNotSupported;

				if (callback != null)
					callback(true);
			};

			onNotSupported = (string reason) =>
			{
				GoogleIABManager.billingSupportedEvent -= onSupported;
				GoogleIABManager.billingNotSupportedEvent -= onNotSupported;

				if (callback != null)
					callback(false);
			};

			// Before initialization the answer waits for the next billing event; a null callback
			// is allowed and only detaches the handlers.
			GoogleIABManager.billingSupportedEvent += onSupported;
			GoogleIABManager.billingNotSupportedEvent += onNotSupported;
		}

		private void GoogleIABManager_billingNotSupportedEvent(string reason)
		{
			isInitialized = true;
			isBillingSupported = false;

			Debug.LogFormat("GoogleIABManager_billingNotSupportedEvent: {0}", reason);
		}

		private void GoogleIABManager_billingSupportedEvent()
		{
			isInitialized = true;
			isBillingSupported = true;
		}

		private void GoogleIABManager_purchaseSucceededEvent(GooglePurchase purchase)
		{
			// Purchases without an order id are not recorded in either store.
			if (!string.IsNullOrEmpty(purchase.orderId))
			{
				IAPPurchaseDatabase.AddPurchase(purchase.orderId, purchase.productId);
				IAPValidationManager.Instance.AddPurchase(purchase.productId, purchase.orderId, purchase.originalJson, purchase.signature);
			}
		}
	}
}
