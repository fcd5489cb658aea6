/*
 * Fades a CanvasGroup's alpha by evaluating an AnimationCurve at a normalized time. FadeIn and
 * FadeOut set the starting alpha at once and record an end time. Each Update then moves toward the
 * end and fires the matching completion event once. On enable, fadeOutOnEnable wins over
 * fadeInOnEnable; both default to true, so the default is a fade out.
 */
using UnityEngine;

namespace MELROREN.Effects
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupFader : MonoBehaviour
	{
		public event FadeCompletionHandler FadeInCompletedEvent;
		public delegate void FadeCompletionHandler(CanvasGroupFader fader);
		public void FireFadeInCompletedEvent(CanvasGroupFader fader)
		{
			if (FadeInCompletedEvent != null)
			{
				FadeInCompletedEvent(fader);
			}
		}

		public event FadeCompletionHandler FadeOutCompletedEvent;
		public void FireFadeOutCompletedEvent(CanvasGroupFader fader)
		{
			if (FadeOutCompletedEvent != null)
			{
				FadeOutCompletedEvent(fader);
			}
		}

		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		public AnimationCurve Curve
		{
			get { return curve; }
		}

		[SerializeField]
		private float duration = 1f;

		[SerializeField]
		private AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField]
		private bool fadeOutOnEnable = true;
		[SerializeField]
		private bool fadeInOnEnable = true;

		private bool _fading;
		/// <summary>
		/// -1 means a fade out and +1 a fade in. It stays 0 only until the first fade starts.
		/// </summary>
		private int _fadeDirection;
		private float _endTime;
		private float _fadeDuration;

		private CanvasGroup _canvasGroup;

		protected void OnEnable()
		{
			if (fadeOutOnEnable)
			{
				FadeOut(-1);
			}
			else if (fadeInOnEnable)
			{
				FadeIn(-1);
			}
		}

		protected void Update()
		{
			if (_fading)
			{
				// For example, a duration of 2 with 0.5 s left gives 0.75. A zero duration counts
				// as already finished, so the fade completes on the next Update.
				var normalizedTime = _fadeDuration > 0f ? 1f - (_endTime - Time.time) / _fadeDuration : 1f;

				if (normalizedTime >= 1)
				{
					normalizedTime = 1;
					_fading = false;

					// The completion event fires before the final alpha is applied below in the
					// same frame.
					if (_fadeDirection < 0)
					{
						FireFadeOutCompletedEvent(this);
					}
					else if (_fadeDirection > 0)
					{
						FireFadeInCompletedEvent(this);
					}
				}

				if (_fadeDirection < 0)
				{
					// A fade out runs the curve backwards, from 1 down to 0.
					SetNormalizedTime(1 - normalizedTime);
				}
				else if (_fadeDirection > 0)
				{
					SetNormalizedTime(normalizedTime);
				}
				else
				{
					Debug.LogError("_fadeDirection = " + _fadeDirection + ". It should be either 1 or -1.");
				}
			}
		}

		public void FadeOut(float durationOverride = -1f)
		{
			_fading = true;
			// A negative override means the serialized duration is used, and 0 gives an instant
			// fade.
			_fadeDuration = durationOverride < 0 ? duration : durationOverride;
			_endTime = Time.time + _fadeDuration;
			_fadeDirection = -1;
			SetNormalizedTime(1);
		}

		public void FadeIn(float durationOverride = -1f)
		{
			_fading = true;
			_fadeDuration = durationOverride < 0 ? duration : durationOverride;
			_endTime = Time.time + _fadeDuration;
			_fadeDirection = 1;
			SetNormalizedTime(0);
		}

		/// <summary>
		/// Does not clear _fading, so a running fade overwrites this alpha on the next Update.
		/// </summary>
		public void SetFadeImmediately(bool fadedIn)
		{
			SetNormalizedTime(fadedIn ? 1 : 0);
		}

		private void SetNormalizedTime(float t)
		{
			// With the default linear curve, alpha equals t.
			CanvasGroup.alpha = curve.Evaluate(t);
		}
	}
}
