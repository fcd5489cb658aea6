/*
 * Animates a UI Image's fill toward a target fraction. SetFillAmount records the target and either
 * snaps to it or arms the animation. Update then moves the current value by deltaSpeed per second,
 * clamps it on arrival and copies it to the image when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Effects
{
	public class HPBarController : MonoBehaviour
	{
		[SerializeField] private Image fillImage;
		[SerializeField] private float deltaSpeed = 0.1f;

		/// <summary>
		/// A new bar starts armed with current 0 and target 1, so it fills from empty. At the
		/// default 0.1 per second this takes about ten seconds.
		/// </summary>
		private bool _isAnimating = true;
		private float _currentFillAmount;
		private float _targetFillAmount = 1;

		protected void Update()
		{
			if (_isAnimating)
			{
				if (_targetFillAmount > _currentFillAmount)
				{
					_currentFillAmount += deltaSpeed * Time.deltaTime;
					if (_currentFillAmount >= _targetFillAmount)
					{
						_currentFillAmount = _targetFillAmount;
						_isAnimating = false;
					}
				}
				else if (_targetFillAmount < _currentFillAmount)
				{
					_currentFillAmount -= deltaSpeed * Time.deltaTime;
					if (_currentFillAmount <= _targetFillAmount)
					{
						_currentFillAmount = _targetFillAmount;
						_isAnimating = false;
					}
				}
				else
				{
					_isAnimating = false; // Shouldn't happen
				}
			}

			if (fillImage != null)
			{
				fillImage.fillAmount = _currentFillAmount;
			}
		}

		public void SetFillAmount(float fillAmount, bool animated = true)
		{
			_targetFillAmount = fillAmount;
			// The animation is armed only when the value changes. A non-animated call snaps the
			// fill and disarms it.
			_isAnimating = animated && _currentFillAmount != fillAmount;

			if (!animated)
			{
				_currentFillAmount = fillAmount;
			}
		}
	}
}
