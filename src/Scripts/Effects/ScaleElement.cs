/*
 * Swings localScale along axis by ±amount around the scale captured on enable, following curve
 * over Time.time * speed, and restores that scale on disable.
 */
using UnityEngine;

namespace MELROREN.Effects
{
	public class ScaleElement : MonoBehaviour
	{
		[SerializeField] private AnimationCurve curve;
		[SerializeField] private float amount = 0.1f;
		[SerializeField] private float speed = 1;
		[SerializeField] private Vector3 axis;

		private Vector3 _originalScale;
		private Vector3 _lowerBound;
		private Vector3 _upperBound;

		private void OnEnable()
		{
			_originalScale = gameObject.transform.localScale;
			_lowerBound = _originalScale + axis * amount;
			_upperBound = _originalScale - axis * amount;
		}

		private void OnDisable()
		{
			transform.localScale = _originalScale;
		}

		private void Update()
		{
			// For example, axis (1,1,0) and amount 0.1 on scale 1 give x and y from 1.1 at curve 0
			// to 0.9 at curve 1.
			transform.localScale = Vector3.Lerp(_lowerBound, _upperBound, curve.Evaluate(Time.time * speed));
		}
	}
}
