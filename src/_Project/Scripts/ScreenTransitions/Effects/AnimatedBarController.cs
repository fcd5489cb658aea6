using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Effects
{
	[RequireComponent(typeof(Image))]
	public class AnimatedBarController : MonoBehaviour
	{
		/// <summary>
		/// Occurs when an animation has completed.
		/// </summary>
		public event AnimationCompletionHandler OnAnimationCompletionEvent;
		public delegate void AnimationCompletionHandler(float from, float to, float duration);

		/// <summary>
		/// Gets the current fill amount.
		/// </summary>
		public float Current
		{
			get { return _image.fillAmount; }
		}

		[SerializeField]
		private float defaultDuration = 1f;

		private bool _isAnimating;

		private float _from;
		private float _to;
		private float _startTime;
		private float _duration;

		private Image _image;

		protected void OnEnable()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}
		}

		protected void Update()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}

			if (_isAnimating)
			{
				float t = Mathf.Clamp01((Time.time - _startTime) / _duration);
				_image.fillAmount = _from + t * (_to - _from);

				if (t >= 1f)
				{
					_isAnimating = false;

					if (OnAnimationCompletionEvent != null)
					{
						OnAnimationCompletionEvent(_from, _to, _duration);
					}
				}
			}
		}

		/// <summary>
		/// Starts animating the bar by transitioning from the current fill mount to <paramref name="to"/>.
		/// </summary>
		/// <param name="to">To.</param>
		public void Animate(float to)
		{
			Animate(_image.fillAmount, to);
		}

		/// <summary>
		/// Starts animating the bar by transitioning from <paramref name="from"/> to <paramref name="to"/>.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="duration">Duration.</param>
		public void Animate(float from, float to, float duration)
		{
			_duration = duration < 0f ? defaultDuration : duration;
			_startTime = Time.time;
			_isAnimating = true;
			_from = from;
			_to = to;
		}

		/// <summary>
		/// Starts animating the bar by transitioning from <paramref name="from"/> to <paramref name="to"/>.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public void Animate(float from, float to)
		{
			Animate(from, to, defaultDuration);
		}

		/// <summary>
		/// Directly sets the fill amount, without initiating an animation.
		/// </summary>
		/// <param name="fill">Fill.</param>
		public void Set(float fill)
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}

			_image.fillAmount = fill;
		}
	}
}
