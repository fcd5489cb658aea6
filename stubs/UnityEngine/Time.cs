// Stands in for Unity's UnityEngine.Time: advanced by EngineHost.Frame.
namespace UnityEngine
{
	public class Time
	{
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static float unscaledTime { get; internal set; }

		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}
	}
}
