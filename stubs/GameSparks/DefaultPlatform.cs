// Stand-in for the GameSparks SDK's Unity platform (DefaultPlatform, a MonoBehaviour) and its settings (GameSparksSettings, which
// GameSparksUnity reads): once started the platform gives GS the device's id and connects to the stand-in server, and connects
// again on the frame after a GS.Reset, so that GS.Available turns true and GameSparksAvailable(true) fires; each frame it hands
// the answers that came in to their requests' callbacks.
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
	public class GameSparksSettings
	{
		public static bool PreviewBuild;
	}

	public class DefaultPlatform : MonoBehaviour
	{
		void Start()
		{
			GS.GSPlatform.DeviceId = SystemInfo.deviceUniqueIdentifier;
			GS.Connect();
		}

		void Update()
		{
			GS.Connect();
			GS.DeliverAnswers();
		}
	}
}
