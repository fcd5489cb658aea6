/*
 * In-app purchase contract over Prime31 types. Products are requested with separate iOS
 * identifiers and Android SKUs, and every call except init reports its result through a callback.
 */
using System;
using System.Collections.Generic;
using Prime31;

namespace MELROREN.IAP
{
	public interface IIAP {

		void init (string androidPublicKey);
		void requestProductData (string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler);
		void purchaseConsumableProduct (string productId, Action<bool,string,string> completionHandler);
		void GetBillingSupported (Action<bool> callback);
	}
}
