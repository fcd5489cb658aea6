/*
 * Opens Android's native share sheet through Prime31's Etcetera plugin, with either text alone or
 * text plus an image file path.
 */
using Prime31;

namespace MELROREN
{
	public static class ShareManager
	{
		public static void ShareText(string text)
		{
			EtceteraAndroid.shareWithNativeShareIntent(text, null, null, null);
		}
		
		public static void ShareTextAndImage(string text, string pathToImage)
		{
			EtceteraAndroid.shareWithNativeShareIntent(text, null, null, pathToImage);
		}
	}
}
