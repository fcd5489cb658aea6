/*
 * Schedules local reminders when the app is paused and cancels them all when it resumes or the
 * component is enabled. On pause, and only if the player has notifications on,
 * ScheduleCardPackNotification uses AddNotification to gather reminders into a dictionary keyed by
 * wait in seconds. The reminders cover the next free pack, a slot still unlocking, an available
 * victories pack and the legendary day. The wait times are then sorted, and each entry goes to
 * NativeBindings with its translated text.
 */
using System;
using System.Collections.Generic;
using IXBERO.Localization;
using IXBERO.Native2;
using MELROREN.CardPacks;
using MELROREN.Controller;
using UnityEngine;


namespace MELROREN {

	/// <summary>
	/// Note: this only works with zero milliseconds precision. Don't use it to schedule any
	/// notification that requires less than a minute to be performed.
	/// </summary>
	public sealed class LocalNotificationScheduler : MonoBehaviourSingleton<LocalNotificationScheduler> {
		private class NotificationData {
			public Localization.RawString NotificationText;
		}

		/// <summary>
		/// Enabling the component clears anything still scheduled from an earlier pause.
		/// </summary>
		private void OnEnable() {
			base.Start();

			Debug.Log ("IXBERO LocalNotificationScheduler: Unscheduling notifications.");
      NativeBindings.Instance.CancelLocalNotifications();
		}

		private void OnApplicationPause(bool pauseStatus) {
			if(pauseStatus) {
				Debug.Log("IXBERO LocalNotificationScheduler: Scheduling notifications.");
				if(RootController.Instance.GamePreferences.NotificationsOn) {
					ScheduleCardPackNotification();
				}
			} else {
				Debug.Log ("IXBERO LocalNotificationScheduler: Unscheduling notifications.");
				NativeBindings.Instance.CancelLocalNotifications();
			}
		}

		protected override void OnDestroy() {
			base.OnDestroy();
		}

		public void AskForPermissions() {
			if(RootController.Instance.GamePreferences.NotificationsOn) {
				NativeBindings.Instance.RegisterForNotifications();
			}
		}

		private void ScheduleCardPackNotification() {
			CardPackRootController cardPackController = RootController.Instance.CardPackController;

			Dictionary<int, List<NotificationData>> notifications = new Dictionary<int, List<NotificationData>>();

			// Notify us as soon as the next free pack is available
			int waitUntil = (int) (cardPackController.FreePackAvailableTimeStamp - DateTime.UtcNow).TotalSeconds;
			// A timestamp already in the past gives a negative wait, which is raised to the
			// minimum so the reminder still fires.
			int freePackWaitTime = Math.Max(waitUntil, Constants.MinNotificationWaitTimeSeconds);
			AddNotification(notifications, freePackWaitTime, Localization.Key("pack_timer_notification"));

			// Notify us as soon as an active slot is done unlocking
			int activeSlotWaitTime = -1;
			int activeSlotMinWaitTime = -1;
			if(cardPackController.IsUnlockingSomeSlot) {
				// Casting to int drops fractional seconds, so 90.7 s becomes 90.
				activeSlotWaitTime = (int)cardPackController.CurrentlyUnlockingSlot.TimeLeft.TotalSeconds;
				activeSlotMinWaitTime = Math.Max(activeSlotWaitTime, Constants.MinNotificationWaitTimeSeconds);
				AddNotification(notifications, activeSlotMinWaitTime, Localization.Key("pack_timer_notification"));
			}

		if (cardPackController.VictoriesPackAvailable)
          {
              AddNotification(notifications, Constants.MinNotificationWaitTimeSeconds, Localization.Key("pack_timer_notification"));
          }

			if(RootController.Instance.ShopController.CanGetLegendaryDay) {
				var legendaryDay = RootController.Instance.ShopController.LegendaryDay;
				var day = (int) legendaryDay;
				var legendaryTime = DateTime.Now;
				// These steps move the time forward to noon. From 10:15:20, the seconds step gives
				// 10:16:00 and the minutes step gives 11:00:00. Then (36 - 11) % 24 = 1 hour gives
				// 12:00:00. Past noon, for example at 13:00, it adds 23 hours to reach noon the
				// next day.
				legendaryTime = legendaryTime.AddSeconds(60 - legendaryTime.Second);
				legendaryTime = legendaryTime.AddMinutes(60 - legendaryTime.Minute);
				legendaryTime = legendaryTime.AddHours((36 - legendaryTime.Hour) % 24);
				// The days added are (7 - weekday + day) % 7, so a Wednesday (3) with day 0 moves
				// forward 4 days.
				legendaryTime = legendaryTime.AddDays((7 - (int)legendaryTime.DayOfWeek + day) % 7);
            	var span = legendaryTime - DateTime.Now;

				var legendaryWaitTime = (int) span.TotalSeconds;
				AddNotification(notifications, legendaryWaitTime, Localization.Key("legendary_sunday_notification"));
			}

			// Schedule all the notifications
			List<int> orderedWaitTimes = new List<int>(notifications.Keys);
			orderedWaitTimes.Sort();

			// Every entry in one wait-time group gets the same id, the running count so far. For
			// example, groups of 2 and 1 get ids 2 and 3.
			int notificationId = 0;
			foreach(int waitTime in orderedWaitTimes) {
				notificationId += notifications[waitTime].Count;

				foreach(NotificationData notification in notifications[waitTime]) {
          NativeBindings.Instance.ScheduleLocalNotification(waitTime, notification.NotificationText.Translate(), string.Empty, true, true, notificationId);
				}
			}
		}

		private void AddNotification(Dictionary<int, List<NotificationData>> notifications, int waitTimeSeconds, Localization.RawString text) {
			List<NotificationData> notificationsInternal = null;

			// Reminders with the same wait in seconds share one list and keep the order they were
			// added in.
			if(notifications.ContainsKey(waitTimeSeconds)) {
				notificationsInternal = notifications[waitTimeSeconds];
			} else {
				notifications[waitTimeSeconds] = notificationsInternal = new List<NotificationData>();
			}

			notificationsInternal.Add(new NotificationData{
				NotificationText = text
			});
		}

	}
}
