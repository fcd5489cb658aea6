/*
 * Pulses a CanvasGroup's alpha by sampling highlightCurve across highlightDuration seconds, then
 * waits pauseDuration seconds and repeats. startTime marks the start of whichever phase is active.
 * Disabling resets alpha to 0.
 */
using UnityEngine;

namespace MELROREN.Effects
{
	public class PeriodicHighlight : MonoBehaviour
	{
		[SerializeField] private AnimationCurve highlightCurve;
		[SerializeField] private float highlightDuration;
		[SerializeField] private float pauseDuration;

		[SerializeField] private CanvasGroup highlight;

		private float startTime;
		private bool animating = true;

		protected void OnDisable()
		{
			highlight.alpha = 0;
		}

		protected void Update()
		{
			if (animating)
			{
				var animationTime = Time.time - startTime;
				// Dividing by highlightDuration maps the phase onto curve time 0..1. The last
				// frame may sample slightly past 1.
				highlight.alpha = highlightCurve.Evaluate(animationTime / highlightDuration);
				if (animationTime >= highlightDuration)
				{
					StartPausing();
				}
			}
			else
			{
				if (Time.time - startTime >= pauseDuration)
				{
					StartAnimating();
				}
			}
		}

		private void StartAnimating()
		{
			animating = true;
			startTime = Time.time;
		}

		private void StartPausing()
		{
			animating = false;
			startTime = Time.time;
		}
	}
}
