// Stand-in for Prime31's Etcetera plugin for Android (local notifications, web view, native sharing): the device is not
// rebuilt; it keeps what was scheduled, cancelled, opened and shared, for a test to read.
using System.Collections.Generic;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle, tickerText;
		public bool sound;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>The notifications scheduled and not cancelled, by id.</summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> ScheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
		/// <summary>The URLs shown in a web view.</summary>
		public static readonly List<string> WebViews = new List<string>();
		/// <summary>What was shared: text, subject, chooser text, image path.</summary>
		public static readonly List<string[]> Shares = new List<string[]>();

		static int _lastNotificationId;

		public static int scheduleNotification(AndroidNotificationConfiguration configuration)
		{
			ScheduledNotifications[++_lastNotificationId] = configuration;
			return _lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			ScheduledNotifications.Remove(notificationId);
		}

		public static void cancelAllNotifications()
		{
			ScheduledNotifications.Clear();
		}

		public static void showWebView(string url)
		{
			WebViews.Add(url);
		}

		public static void shareWithNativeShareIntent(string text, string subject, string chooserText, string pathToImage)
		{
			Shares.Add(new[] { text, subject, chooserText, pathToImage });
		}
	}
}
