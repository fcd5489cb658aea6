using UnityEngine;

namespace MELROREN.Utilities
{
	public static class DeviceInfo
	{
		/// <summary>An identifier of this device that stays the same between runs.</summary>
		public static string UniqueID
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}
	}
}
