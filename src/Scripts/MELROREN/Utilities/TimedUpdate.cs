using UnityEngine;

namespace MELROREN.Utilities
{
	/// <summary>A component that calls <see cref="OnTimedUpdate"/> once per interval (real time) instead of every frame.</summary>
	public abstract class TimedUpdate : MonoBehaviour
	{
		[SerializeField]
		private float updateIntervalSeconds = 1f;

		private float _nextUpdateTime;

		protected virtual void Update()
		{
			if (Time.unscaledTime < _nextUpdateTime) {
				return;
			}
			_nextUpdateTime = Time.unscaledTime + updateIntervalSeconds;
			OnTimedUpdate();
		}

		protected abstract void OnTimedUpdate();
	}
}
