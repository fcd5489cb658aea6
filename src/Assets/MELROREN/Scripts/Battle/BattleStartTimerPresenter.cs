/*
 * Runs the pre-battle countdown. StartTimer launches a coroutine that shows a localized number for
 * each second from counts down to 1, then the localized fight word for one more second. On each
 * frame it pulses the text's scale with the in and out curves and plays a tick sound when the
 * digit changes. Local time only advances on frames where the controller isn't paused, so the
 * countdown freezes during a pause. At the end it hides the text and calls OnTimerPassed on the
 * controller.
 */
using System.Collections;
using IXBERO.Localization;
using MELROREN.Audio;
using MELROREN.Controller;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;

namespace MELROREN.Battle {
	public class BattleStartTimerPresenter : MonoBehaviour {

		[SerializeField] private AnimationCurve moveOut;
		[SerializeField] private AnimationCurve moveIn;

		[Header("References")]
		[SerializeField] private TextMeshProUGUI text;

		[SerializeField] private int counts = 3;

		protected void Awake() {
			// The label stays hidden until StartTimer runs the countdown.
			text.gameObject.SetActive(false);
		}

		public void StartTimer(BattleControllerBase battleController) {
			StartCoroutine(CountDownRoutine(battleController));
		}

		private IEnumerator CountDownRoutine(BattleControllerBase battleController) {

			// Starting at -1 makes the first frame count as a change, so the opening digit gets
			// its sound.
			int timeInt = -1;
			float localTime = 0;
			text.gameObject.SetActive(true);
			text.transform.localScale = GetScaleVector(localTime);
			// With counts = 3 the loop spans about four seconds: three digits, then one second of
			// the fight word.
			while (localTime <= counts + 1) {
				while (battleController != null && battleController.IsPaused) {
					yield return null;
				}
				// Digits change on whole seconds. With counts = 3, t in [0,1) gives 3, [1,2) gives
				// 2, [2,3) gives 1 and [3,4) gives 0, and 0 plays the higher sound.
				int newTimeInt = Mathf.CeilToInt(counts - localTime);
				if (newTimeInt != timeInt) {
					if (newTimeInt == 0) {
						PlayHigherSound();
					}
					else {
						PlaySound();
					}
				}
				timeInt = newTimeInt;
				// Once local time reaches counts the digit would be 0, so the fight word replaces
				// it.
				if (localTime < counts) {
					text.SetOriginalText(Localization.Integer(timeInt));
				}
				else {
					text.SetOriginalText(Localization.Key("fight_imperative_verb"));
				}
				text.transform.localScale = GetScaleVector(localTime);
				// Only frames that got past the pause wait add deltaTime, so paused time doesn't
				// count.
				localTime += Time.deltaTime;
				yield return null;
			}
			text.gameObject.SetActive(false);
			battleController.OnTimerPassed();
		}


		/// <summary>
		/// The curves' last key times set the in and out spans. Within each second the fractional
		/// part samples moveIn at frac × inTime for the first half and moveOut at frac × outTime
		/// for the second half. With both spans 1, t = 2.25 samples moveIn at 0.25 and t = 2.75
		/// samples moveOut at 0.75. At t = 0 or past totalTime the scale is zero.
		/// </summary>
		private Vector3 GetScaleVector(float localTime) {
			float inTime = moveIn.keys[moveIn.length - 1].time;
			float outTime = moveOut.keys[moveOut.length - 1].time;
			float totalTime = (counts + 1) * inTime + outTime;
			if (localTime <= 0 || localTime >= totalTime) {
				return Vector3.zero;
			}
			float floatInt = localTime % 1f;
			float size;
			if (floatInt < 0.5f) {
				size = moveIn.Evaluate(floatInt * inTime);
			}
			else {
				size = moveOut.Evaluate(floatInt * outTime);
			}
			return Vector3.one * size;
		}

		private void PlaySound() {
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.BattleCountDownPling);
		}

		private void PlayHigherSound() {
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.BattleCountDownHighPling);
		}
	}
}
