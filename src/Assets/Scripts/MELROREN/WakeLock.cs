using UnityEngine;

namespace MELROREN
{
	/// <summary>
	/// Keeps the device's screen awake while the lock is enabled.
	/// </summary>
	public class WakeLock : MonoBehaviour
	{
		public void SetLockEnabled(bool locked)
		{
			Screen.sleepTimeout = locked ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// Turning the component off gives sleep back to the system setting.
		/// </summary>
		private void OnDisable()
		{
			SetLockEnabled(false);
		}
	}
}
