/*
 * Animates a progress bar that counts from a start value to an end value. SetProgress resets the
 * state and the speed. Each frame, Update moves a normalized _progress from 0 toward 1 and maps it
 * to a count between from and to. Each time the count changes, the text updates and the "pling"
 * trigger fires. The full and not-full images, the highlight and the icon switch on whether the
 * count has reached max. Once full, the rest of the range is finished over a fixed duration.
 */
using IXBERO.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class PackViewProgressBarAnimator : MonoBehaviour
	{
		private const string _cardCollectPlingTrigger = "pling";

		[SerializeField]
		private ProgressBar progressBar;
		[SerializeField]
		private Image fullImage;
		[SerializeField]
		private Image notFullImage;
		[SerializeField]
		private Image iconImage;
		[SerializeField]
		private float speed;
		[SerializeField, Tooltip("The time it takes for the remaining cards to be added when the progress bar is full.")]
		private float beyondFullDuration;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private GameObject barHighlight;
		[SerializeField]
		private Sprite icon;
		[SerializeField]
		private Sprite fullIcon;

		/// <summary>
		/// Starts at 1 so the division in Update is defined before SetProgress runs.
		/// </summary>
		private int _max = 1;
		private bool _beyondFullCalculated;
		private int _current;
		private int _toCurrent;
		private int _fromCurrent;
		/// <summary>
		/// Normalized position from 0 to 1 between _fromCurrent and _toCurrent.
		/// </summary>
		private float _progress;
		/// <summary>
		/// Share of the from-to range covered per second.
		/// </summary>
		private float _speed;
		private bool _showMaxInText = true;

		protected void Update()
		{
			// On the first frame at or past max, the speed is recomputed so the rest of the range
			// takes beyondFullDuration seconds. Example: progress 0.6 with a duration of 2 gives
			// 0.2 per second. This happens once per SetProgress.
			if (_current >= _max && !_beyondFullCalculated)
			{
				_speed = (1f - _progress) / beyondFullDuration;
				_beyondFullCalculated = true;
			}
			_progress += _speed * Time.deltaTime;
			_progress = Mathf.Clamp01(_progress);
			
			// Example: from 3 to 8 at progress 0.5 gives 5.5, which truncates to 5. Because of the
			// truncation, the count reaches to only when _progress hits 1.
			float progress = _fromCurrent + _progress * (_toCurrent - _fromCurrent);
			var truncated = (int)progress;
			if (truncated != _current)
			{
				_current = truncated;
				SetProgressText();
				animator.SetTrigger(_cardCollectPlingTrigger);
			}
			// The fill is clamped, so a count beyond max still shows a full bar.
			progressBar.Progress = Mathf.Clamp01((float)_current / _max);
			bool isFull = _current >= _max;
			fullImage.gameObject.SetActive(isFull);
			notFullImage.gameObject.SetActive(!isFull);
			barHighlight.SetActive(isFull);
			iconImage.sprite = isFull ? fullIcon : icon;
		}

		public void SetProgress(int from, int to, int max, bool showMaxInText)
		{
			if (max <= 0)
			{
				Debug.LogWarningFormat("Setting invalid maximum progress {0}", max);
				// A non-positive max is replaced by to, or by 1 if to is not positive either.
				max = to > 0 ? to : 1;
			}
			
			_fromCurrent = from;
			_toCurrent = to;
			_current = from;
			_max = max;
			_progress = 0f;
			// Keeps the fill rate at speed bar lengths per second. Example: speed 0.5, max 10,
			// from 2 to 7 gives 0.5 * 10 / 5 = 1 per second, so the five steps take one second.
			_speed = speed * _max / (_toCurrent - _fromCurrent);
			_beyondFullCalculated = false;
			_showMaxInText = showMaxInText;
			progressBar.SetProgress(from, max);
			// Without max in the text, the bare starting count is written at once.
			if (!_showMaxInText)
				SetProgressText();
		}

		private void SetProgressText()
		{
			if (_showMaxInText)
				progressBar.SetText(Localization.Format(Localization.Key("progress"), Localization.Integer(_current), Localization.Integer(_max)));
			else
				progressBar.SetText(Localization.Integer(_current));
		}
	}
}
