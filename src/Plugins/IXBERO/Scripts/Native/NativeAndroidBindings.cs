/*
 * Implements the shared native-bindings contract for Android by calling Java classes through
 * Unity's JNI wrappers, mostly via the current Unity activity. Device facts such as density,
 * country, device id and preferred languages are read once and kept in fields, so later calls skip
 * the JNI round trip. IDs of cancelable local notifications are kept in the long-lived storage
 * tree, so a later cancel can find them after a restart. The analytics, popup and banner helpers
 * catch exceptions, so a failure on the Java side does not reach the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Storage;

namespace IXBERO.Native2
{
	/// <summary>
	/// Android version of the native bindings.
	/// </summary>
	public class NativeAndroidBindings : NativeBindings
	{
		private const string NotificationIdsKey = "AndroidLocalNotificationIds";

		/// <summary>
		/// -1 is the "not yet read" sentinel; Density replaces it with the real value on first
		/// access.
		/// </summary>
		private float _density = -1.0f;
		private string _deviceuuid = string.Empty;
		private string _countryCode = string.Empty;
		private string[] _preferredLanguages = new string[0];

		public override float Density { get {
			// Reads DisplayMetrics from the activity's default display only on the first call;
			// later calls return the cached float.
			if (Mathf.Approximately(_density, -1.0f)) {
				using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (new AndroidJavaClass ("android.util.DisplayMetrics")) { // metricsClass
						using (var metricsObject = new AndroidJavaObject("android.util.DisplayMetrics")) {
							using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
								using (var windowManager = activity.Call<AndroidJavaObject>("getWindowManager")) {
									using (var defaultDisplay = windowManager.Call<AndroidJavaObject>("getDefaultDisplay")) {
										defaultDisplay.Call("getMetrics", metricsObject);
										_density = metricsObject.Get<float>("density");
									}
								}
							}
						}
					}
				}
			}
			return _density;
		} }

		public override DeviceFormFactor DeviceFormFactor { get {
			// Android's baseline is 160 dpi, so a density of 2 gives 320 pixels per inch.
			float ppi = Density * 160;

			float widthInches = Mathf.Pow(Screen.width / ppi, 2);
			float heightInches = Mathf.Pow(Screen.height / ppi, 2);

			// Pythagoras over the screen size in inches: at 1080x1920 and 320 ppi the sides are
			// 3.375 and 6 inches, so the diagonal is about 6.88 and the result is Tablet.
			float diagonalInches = Mathf.Sqrt(widthInches + heightInches);

			return (diagonalInches < 6) ? DeviceFormFactor.Phone : DeviceFormFactor.Tablet;
		} }

		public override string CountryCode { get {
			// An empty result is not cached, so a locale with no country is queried again on each
			// call.
			if (string.IsNullOrEmpty(_countryCode)) {
				using (var localeClass = new AndroidJavaClass("java.util.Locale")) {
					AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
					_countryCode = defaultLocale.Call<string>("getCountry");
					defaultLocale.Dispose();
				}
			}
			return _countryCode;
		} }

		public override string DeviceUUID { get {
			if (string.IsNullOrEmpty(_deviceuuid)) {
				using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						// The ANDROID_ID secure setting is read through the activity's content
						// resolver; it is cached only when non-empty.
						var contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");

				        AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
						_deviceuuid = secureClass.CallStatic<String>("getString", 
							contentResolver, "android_id"
						);
						secureClass.Dispose();

						contentResolver.Dispose();
					}
				}
			}
			return _deviceuuid;
		} }

		public override string Referrer { get {
			// Not cached: each access asks the Java helper again for the referrer parameters as a
			// query string.
			using (var referrerClass = new AndroidJavaClass("com.telvano.ReferrerReceiver")) {
				using (var activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					var activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
					var query = referrerClass.CallStatic<string>("retrieveRefererParamsAsQueryString", activity);
					activity.Dispose();
					return query;
				}
			}
		} }

		public override string DeviceOSVersion { get {
			try {
				using (var versionClass = new AndroidJavaClass("android.os.Build$VERSION"))
				{
					return versionClass.GetStatic<string>("RELEASE");
				}
			}
			catch (Exception e) {
				// A JNI failure is logged and reported as an empty version string instead of being
				// thrown.
				Debug.LogException(e);
				return string.Empty;
			}
		} }

		private List<object> NotificationIds { get {
			// Stored under the Forever lifecycle so the list outlives the session; callers mutate
			// the returned list in place and must call SaveAll to persist it.
			var root = Storage.Storage.Get(StorageLifecycle.Forever).Root;
			if (root.ContainsKey(NotificationIdsKey)) {
				var existing = root[NotificationIdsKey];
				if (existing is List<object>) {
					return existing as List<object>;
				}
				else {
					// A value of the wrong type is logged, then overwritten by the fresh list
					// below.
					Debug.LogWarning(
						string.Format("Storage[\"{0}\"] is not List<object>, but it is {1}", 
							NotificationIdsKey, existing.GetType().Name
						)
					);
				}
			}
			
			var newList = new List<object>();
			root[NotificationIdsKey] = newList;
			return newList;
		} }

		public override void RateThisApp(
				string appId,
				string title,
				string body)
		{
			// Title and body are not shown; this only opens the store page for the package.
			Application.OpenURL("market://details?id=" + appId);
		}

		public override bool CanOpenWebpage(
				string url)
		{
			// Custom app schemes are judged by whether the matching app is installed, not by URL
			// syntax.
			if (url.StartsWith("fb://")) {
				return IsAppInstalled("com.facebook.katana");
			}
			if (url.StartsWith("twitter://")) {
				return IsAppInstalled("com.twitter.android");
			}

			using (var urlUtilClass = new AndroidJavaClass("android.webkit.URLUtil")) {
				// Any other URL is accepted if Android's URLUtil considers it a valid URL.
				return urlUtilClass.CallStatic<bool>("isValidUrl", url);
			}
		}

		public override bool IsAppInstalled(
				string bundleIdentifier)
		{
			// Both the requested and the returned package names are lower-cased, so the comparison
			// ignores case.
			bundleIdentifier = bundleIdentifier.ToLowerInvariant();
		    using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
					using (var packageManager = activity.Call<AndroidJavaObject>("getPackageManager")) {
						try {
							// getPackageInfo throws on the Java side for unknown packages; that
							// surfaces here as an exception and becomes false.
							var info = packageManager.Call<AndroidJavaObject>("getPackageInfo", bundleIdentifier, 0);
							var realPackageName = info.Get<string>("packageName").ToLowerInvariant();
							info.Dispose();

							return realPackageName == bundleIdentifier;
						}
						catch {
							// Package does not exist
							return false;
						}
					}
				}
		    }
		}

		public override void OpenWebpage(
				string url)
		{
			Prime31.EtceteraAndroid.showWebView(url);
		}
		
		public override string FormatCurrency(decimal amount, string currencySymbol)
		{
			using (var currencyClass = new AndroidJavaClass("java.util.Currency")) {
			    // currencySymbol is passed to Currency.getInstance, which takes an ISO 4217 code:
			    // "EUR" with amount 9.99 yields the locale's symbol followed directly by "9.99",
			    // with no space or locale number formatting.
			    var instance = currencyClass.CallStatic<AndroidJavaObject>("getInstance", currencySymbol);
				var symbol = instance.Call<string>("getSymbol");
				instance.Dispose();
				
				return symbol + amount;
			}
		}

		public override void ScheduleLocalNotification(
				int seconds,
				string description,
				string action,
				bool cancelable,
				bool sound,
				int badgeCount)
		{
			// The plugin returns an id for the scheduled notification, which is needed to cancel
			// it individually later.
			var id = Prime31.EtceteraAndroid.scheduleNotification(new Prime31.AndroidNotificationConfiguration(
				seconds,
				"Battle Cards Savage Heroes MELROREN",
				description,
				description
			){
				sound = sound
			});
			// Only cancelable notifications are recorded and saved at once, so the id survives an
			// app restart.
			if (cancelable) {
				NotificationIds.Add(id);
				IXBERO.Storage.Storage.SaveAll();
			}
		}

		public override void RegisterForNotifications()
		{
			// Android does not need to register
		}

		public override void CancelLocalNotifications()
		{
			// Each stored id is cancelled first, then the list is emptied and saved, and finally
			// cancelAllNotifications clears anything the plugin still tracks.
			foreach (int id in NotificationIds) {
				Prime31.EtceteraAndroid.cancelNotification(id);
			}
			NotificationIds.Clear();
			IXBERO.Storage.Storage.SaveAll();
			Prime31.EtceteraAndroid.cancelAllNotifications();
		}

		public override string[] GetPreferredLanguages()
		{
			// Computed once; the same array instance is returned on later calls.
			if (_preferredLanguages.Length == 0) {
				using (var localeClass = new AndroidJavaClass("java.util.Locale")) {
					AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
					var language = defaultLocale.Call<string>("getLanguage");
					var country = defaultLocale.Call<string>("getCountry");

					// Both parts are needed to form a tag such as "en-GB"; if either is empty the
					// fixed fallback is used.
					if (!string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(country)) {
						var locale = language + "-" + country;
						_preferredLanguages = new string[]{ locale };
					}
					else {
						// Default to US English
						_preferredLanguages = new string[] { "en-US" };
					}

					defaultLocale.Dispose();
				}
			}
			return _preferredLanguages;
		}

		public override void ShowSpinner ()
		{
			using (var spinnerLayerClass = new AndroidJavaClass("com.telvano.SpinnerOverlayer")) {
				// Static call into a Java helper class that adds a spinner overlay; HideSpinner
				// calls RemoveSpinner on the same class.
				spinnerLayerClass.CallStatic("AddSpinner");
			}
		}

		public override void HideSpinner ()
		{
			using (var spinnerLayerClass = new AndroidJavaClass("com.telvano.SpinnerOverlayer")) {
				spinnerLayerClass.CallStatic("RemoveSpinner");
			}
		}

		public override void ShowPlusOneButton (string appId)
		{
			using (var plusOneClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
				plusOneClass.CallStatic("AddPlusOne", appId);
			}
		}

		public override void ShowPlusOneButton (string appId, int anchor, int x, int y)
		{
			using (var plusOneClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
				// The anchor and offset overload passes the values unchanged to the Java helper,
				// which does the placement.
				plusOneClass.CallStatic("AddPlusOne", appId, anchor, x, y);
			}
		}

		public override void HidePlusOneButton ()
		{
			using (var plusOneClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
				plusOneClass.CallStatic("RemovePlusOne");
			}
		}

		public override void AdWordsReportConversion (string conversionId, string label, string value, bool isRepeatable)
		{
			// Logs the full set of parameters before the Java call, so a failing report can still
			// be traced in the log.
			Debug.Log("Calling google conversion id=" + conversionId + " label=" + label + " value=" + value + " repeat=" + isRepeatable);
			using (var reporterClass = new AndroidJavaClass("com.telvano.AdWordsReporter")) {
				reporterClass.CallStatic("reportWithConversionId", conversionId, label, value, isRepeatable);
			}
		}

		public override void OpenAppInStore (string appId, string appUrl, string referrer)
		{
			var url = string.Format("market://details?id={0}{1}", appId, referrer);
			Application.OpenURL(url);
		}

		public override void GoogleAnalyticsInitialize (string trackingId)
		{
			// Analytics failures are swallowed here and in the send methods below, so gameplay
			// code never sees them.
			try {
				using (var helperClass = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper")) {
					helperClass.CallStatic("initialize", trackingId);
				}
			} catch {
			}
		}

		public override void GoogleAnalyticsSendEvent (string category, string action, string label, long value)
		{
			try {
				using (var helperClass = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper")) {
					helperClass.CallStatic("sendEvent", category, action, label, value);
				}
			}
			catch {
			}
		}

		public override void GoogleAnalyticsSendView (string screen)
		{
			try {
				using (var helperClass = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper")) {
					helperClass.CallStatic("sendView", screen);
				}
			}
			catch {
			}
		}

		public override void GoogleAnalyticsSendPurchase (string orderId, string productId, string name, string category, double euroPrice)
		{
			try {
				using (var helperClass = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper")) {
					helperClass.CallStatic("sendPurchase", orderId, productId, name, category, euroPrice);
				}
			}
			catch {
			}
		}

		public override bool RepositionAdmobBanner (int bottomMargin)
		{
			try {
				using (var admobBottomClass = new AndroidJavaClass("com.telvano.AdMobHelper")) {
					// Returns the Java helper's answer; any exception is reported as false.
					return admobBottomClass.CallStatic<bool>("moveAdMobBanner", bottomMargin);
				}
			}
			catch {
				return false;
			}
		}

		public override void ShowPopup (string title, string message)
		{
			// A null button is passed through to the Java helper, which decides the default
			// button.
			ShowPopup(title, message, null);
		}

		public override void ShowPopup (string title, string message, string button)
		{
			try {
				using (var helperClass = new AndroidJavaClass("com.telvano.PopupHelper")) {
					// Errors from showing the dialog are swallowed, so the caller gets no sign of
					// failure.
					helperClass.CallStatic("ShowPopup", title, message, button);
				}
			}
			catch {
			}
		}

	}
}
