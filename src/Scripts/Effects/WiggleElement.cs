/*
 * Rocks localEulerAngles by ±degrees along axis around the rotation captured on enable, following
 * curve over time, and restores that rotation on disable.
 */
using UnityEngine;

namespace MELROREN.Effects
{
	public class WiggleElement : MonoBehaviour
	{
		public AnimationCurve curve;
		public float degrees = 30;
		public float speed = 1;
		[SerializeField] private Vector3 axis = Vector3.forward;

		private Vector3 _originalRotation;
		private Vector3 _leftBound;
		private Vector3 _rightBound;
		private float _timeOffset;

		private void OnEnable()
		{
			_originalRotation = gameObject.transform.localEulerAngles;
			_leftBound = _originalRotation + axis * degrees;
			_rightBound = _originalRotation - axis * degrees;
			// A random phase in 0..1 of curve time keeps several wiggling elements out of step.
			_timeOffset = Random.Range(0.0f, 1.0f);
		}

		private void OnDisable()
		{
			transform.localEulerAngles = _originalRotation;
		}

		private void Update()
		{
			transform.localEulerAngles = Vector3.Lerp(_leftBound, _rightBound, curve.Evaluate(Time.time * speed + _timeOffset));
		}
	}
}
