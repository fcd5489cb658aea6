using System;
using System.Collections.Generic;
using AdColony;
using Assets.Scripts.MELROREN;
using MELROREN.Controller;
using MELROREN.Utilities;

namespace MELROREN.Ads
{
	/// <summary>
	/// Rewarded video ads (the game's AdColony zone): whether one can be played, playing one, and how many were watched.
	/// </summary>
	public class VideoAdController : IController
	{
		private const string VideosWatchedCountKey = "VideosWatchedCount";

		public VideoAdController(Dictionary<string, object> storage)
		{
			VideosWatchedCount = StorageHelpers.DictionaryField.Get(storage, 0, VideosWatchedCountKey);
		}

		public int VideosWatchedCount { get; private set; }

		public bool CanPlayVideo
		{
			get { return VideoAds.IsVideoAvailable(AppData.AdColonyZoneId); }
		}

		/// <summary>Plays a video; <paramref name="watched"/> tells whether it was watched to the end (false if there was none).</summary>
		public void PlayVideo(Action<bool> watched)
		{
			VideoAds.ShowVideo(AppData.AdColonyZoneId, completed =>
			{
				if (completed)
				{
					VideosWatchedCount++;
				}
				watched.Fire(completed);
			});
		}

		public void Delete()
		{
		}

		public Dictionary<string, object> Serialize()
		{
			var storage = new Dictionary<string, object>();
			StorageHelpers.DictionaryField.Set(storage, VideosWatchedCountKey, VideosWatchedCount);
			return storage;
		}
	}
}
