// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): sign-in and analytics services are not rebuilt; it initializes
// at once and counts the app activations it is told of.
using System;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static int AppActivations { get; private set; }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			AppActivations++;
		}
	}
}
