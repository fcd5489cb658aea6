/*
 * Declares the abstract surface through which the game reaches device services, such as screen
 * density, device identity, store and web links, local notifications, analytics, ads and popups,
 * and hands out one shared implementation. Callers go through Instance, which builds the concrete
 * binding on its first read and returns that same object after that. No member here has a body, so
 * every behaviour lies in the subclass.
 */
namespace IXBERO.Native2
{
	/// <summary>
	/// The device's own services. The game ships for Android, so Instance is the Android binding.
	/// </summary>
	public abstract class NativeBindings
	{
		/// <summary>
		/// Null until Instance is first read; from then on it holds the one binding that every
		/// caller shares.
		/// </summary>
		private static NativeBindings _instance;

		public static NativeBindings Instance { get {
			// The null check builds the binding once and only when it is first needed, so nothing
			// platform-specific is built before a caller asks for it.
			if (_instance == null) {
				_instance = new NativeAndroidBindings();
			}
			return _instance;
		} }

		public abstract float Density { get; }
		public abstract DeviceFormFactor DeviceFormFactor { get; }
		public abstract string CountryCode { get; }
		public abstract string DeviceUUID { get; }
		public abstract string Referrer { get; }
		public abstract string DeviceOSVersion { get; }

		public abstract void RateThisApp(string appId, string title, string body);
		public abstract bool CanOpenWebpage(string url);
		public abstract bool IsAppInstalled(string bundleIdentifier);
		public abstract void OpenWebpage(string url);
		public abstract string FormatCurrency(decimal amount, string currencySymbol);

		public abstract void ScheduleLocalNotification(int seconds, string description, string action, bool cancelable, bool sound, int badgeCount);
		public abstract void RegisterForNotifications();
		public abstract void CancelLocalNotifications();

		public abstract string[] GetPreferredLanguages();
		public abstract void ShowSpinner();
		public abstract void HideSpinner();
		public abstract void ShowPlusOneButton(string appId);
		public abstract void ShowPlusOneButton(string appId, int anchor, int x, int y);
		public abstract void HidePlusOneButton();
		public abstract void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable);
		public abstract void OpenAppInStore(string appId, string appUrl, string referrer);

		public abstract void GoogleAnalyticsInitialize(string trackingId);
		public abstract void GoogleAnalyticsSendEvent(string category, string action, string label, long value);
		public abstract void GoogleAnalyticsSendView(string screen);
		public abstract void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice);

		public abstract bool RepositionAdmobBanner(int bottomMargin);
		public abstract void ShowPopup(string title, string message);
		public abstract void ShowPopup(string title, string message, string button);
	}
}
