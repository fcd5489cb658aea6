using UnityEngine;

namespace MELROREN.Effects
{
	public class MoveOverTime : MonoBehaviour
	{
		public delegate void MoveCompletionHandler(Vector3 from, Vector3 to, MoveOverTime movedObject);
		public event MoveCompletionHandler OnMoveCompletionEvent;

		public enum MovementType { TargetPosition, TargetObject }

		[SerializeField] private MovementType movementType;
		[SerializeField] [Range(0, 100)] private float defaultDuration = 1f;
		[SerializeField] private Vector3 defaultTarget = Vector3.zero;
		[SerializeField] private GameObject defaultTargetObject;

		private bool _isMoving;
		private float _tPerSec;
		private float _t;
		private Vector3 _start;
		private Vector3 _end;

		protected void Update()
		{
			if (_isMoving)
			{
				_t += Time.deltaTime * _tPerSec;

				if (_t >= 1)
				{
					_t = 1;
					_isMoving = false;
					transform.position = _end;
					if (OnMoveCompletionEvent != null) OnMoveCompletionEvent(_start, _end, this);
				}
				else
				{
					transform.position = _start + (_t * (_end - _start));
				}
			}
		}

		protected void OnDrawGizmosSelected()
		{
			Gizmos.DrawSphere(defaultTarget, 10);
		}

		/// <summary>
		/// Moves the object from the object's current position towards the specified position over the specified duration.
		/// </summary>
		/// <param name="to">The target position.</param>
		/// <param name="duration">The duration of the movement animation.</param>
		public void Move(Vector3 to, float duration = -1)
		{
			Move(transform.position, to, duration);
		}

		/// <summary>
		/// Moves the object between from and to over the specified duration.
		/// </summary>
		/// <param name="from">The start position.</param>
		/// <param name="to">The target position.</param>
		/// <param name="duration">The duration of the movement animation.</param>
		public void Move(Vector3 from, Vector3 to, float duration = -1)
		{
			if (duration < 0)
			{
				duration = defaultDuration;
			}

			_start = from;
			_end = to;
			_tPerSec = 1f / duration;
			_t = 0;
			_isMoving = true;
		}

		public void MoveToDefaultTarget(float duration = -1)
		{
			if (movementType == MovementType.TargetPosition)
			{
				Move(defaultTarget, duration);
			}
			else if (movementType == MovementType.TargetObject)
			{
				Move(defaultTargetObject.transform.position, duration);
			}
		}
	}
}
