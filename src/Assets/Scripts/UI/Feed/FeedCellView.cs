/*
 * Base for feed rows: SetData stores the entry and adapter, then redraws through RefreshCellView,
 * which subclasses extend after calling this base. It also fills an optional time-ago label from
 * the entry's UTC creation time.
 */
using IXBERO.Localization;
using System;
using TMPro;
using UnityEngine;

using TData = GameSparks.FeedController.Entry;
using RawString = IXBERO.Localization.Localization.RawString;

namespace MELROREN.UI
{
	public abstract class FeedCellView<T> : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView where T : TData
	{
		[SerializeField]
		[Tooltip("Time since feed entry creation ('2h 15min ago'). Leave empty to hide this value.")]
		private TextMeshProUGUI timestamp;

		/// <summary>
		/// May be null, for example when the adapter's cast fails; subclasses branch on that.
		/// </summary>
		protected T _data;
		protected FeedAdapter _adapter;

		public virtual void SetData(T data, FeedAdapter adapter)
		{
			_data = data;
			_adapter = adapter;
			RefreshCellView();
		}

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			if (timestamp != null)
			{
				if (_data == null)
				{
					timestamp.SetOriginalText(Localization.Key("positive_infinity_symbol"));
				}
				else
				{
					timestamp.SetOriginalText(FormatRequestTime(_data.TimeCreatedUtc));
				}
			}
		}

		/// <summary>
		/// Under an hour shows minutes, at least 1, so 20 seconds reads as 1. Under a day shows
		/// hours and minutes, so 2 h 15 min gives 2 and 15. Anything longer shows total days
		/// rounded, so 1.6 days gives 2. A future creation time gives negative ticks and falls into
		/// the first branch as 1 minute.
		/// </summary>
		private RawString FormatRequestTime(DateTime requestTime)
		{
			RawString format = null;
			RawString d1 = null;
			RawString d2 = null;

			TimeSpan dtFromNow = DateTime.UtcNow - requestTime;

			decimal ticks = dtFromNow.Ticks;
			// 36,000,000,000 ticks is 3,600 seconds at 10,000,000 ticks per second.
			if (ticks < 36000000000)					// less then 1 hour
			{
				format = Localization.Key("feed_event_time_ago_min");
				d1 = Localization.Integer(Math.Max(1, dtFromNow.Minutes));
			}
			else if (ticks < 864000000000)				// less then a day
			{
				format = Localization.Key("feed_event_time_ago_hour_min");
				//HH:mm
				d1 = Localization.Integer(dtFromNow.Hours);
				d2 = Localization.Integer(dtFromNow.Minutes);
			}
			else
			{
				int dtFromNowDays = Mathf.RoundToInt((float)dtFromNow.TotalDays);
				format = Localization.PluralKey("feed_event_time_ago_days", dtFromNowDays);
				//DD
				d1 = Localization.Integer(dtFromNowDays);
			}
			return Localization.Format(format, d1, d2);
		}
	}
}
