// Stand-in for the AdColony ad SDK's rewarded videos (the game's zone: AppData.AdColonyZoneId). An ad service is not rebuilt:
// it has no video to show, unless a test's own call gives it some (TestVideos); a video it shows is watched to the end.
using System;

namespace AdColony
{
	public static class VideoAds
	{
		/// <summary>Test hook: how many videos the service has left to show (none by default).</summary>
		public static int TestVideos;

		public static bool IsVideoAvailable(string zoneId)
		{
			return TestVideos > 0;
		}

		/// <summary>Shows a video; the callback tells whether it was watched to the end.</summary>
		public static void ShowVideo(string zoneId, Action<bool> finished)
		{
			bool shown = TestVideos > 0;
			if (shown)
			{
				TestVideos--;
			}
			finished(shown);
		}
	}
}
