/*
 * Presents one clickable reward card on the victory screen, using three tweeners: enter, open and
 * exit. SetData fills the 3D card from a card or coin reward and points the open tracks at a
 * target transform. EnterAfterTime schedules the enter tween after a delay, and fast-forward
 * shortens both the delay and the playback by ffwdSpeed. Open and Exit cancel any pending enter,
 * stop the other tweeners, play their own tweener and turn clicks off. Until then, each click
 * passes this presenter to the stored callback.
 */
using System;
using System.Collections;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Tweening;
using MELROREN.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
	public class VictoryScreenCardPresenter : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private Generic3DCardPresenter presenter;
		[SerializeField]
		private Tweener enterTweener;
		[SerializeField]
		private Tweener exitTweener;
		[SerializeField]
		private Tweener openTweener;
		[SerializeField]
		private GameObject coinSparkleEffect;
		[SerializeField]
		private GameObject coinRoot;
		[SerializeField]
		private Texture currenciesFrontTexture;
		/// <summary>
		/// In fast-forward this divides the enter delay and sets the playback speed. Example: 4
		/// turns a 2 second delay into 0.5 seconds.
		/// </summary>
		[SerializeField]
		private float ffwdSpeed;
		[SerializeField]
		private CardProgressBar progressBar;
		[SerializeField]
		private TransformToTargetTweenerTrack openTweenerTrack1;
		[SerializeField]
		private TransformToTargetTweenerTrack openTweenerTrack2;
		
		private Action<VictoryScreenCardPresenter> _onClickedCallback;
		/// <summary>
		/// Only Open and Exit set this to false; nothing in this class sets it back to true.
		/// </summary>
		private bool _clickAllowed = true;
		private Coroutine _enterRoutine;

		public Reward Reward { get; private set; }
		
		public void SetData(Reward reward, Action<VictoryScreenCardPresenter> onClickedCallback, Transform openTarget)
		{
			// Both open tracks tween toward the same target.
			openTweenerTrack1.SetToValue(openTarget);
			openTweenerTrack2.SetToValue(openTarget);

			_onClickedCallback = onClickedCallback;
			Reward = reward;

			if (reward.RewardType == RewardType.Card)
			{
				var cardReward = (CardReward)reward;
				var spriteLoadingController = RootController.Instance.CardSpriteLoadingController;
				var properties = cardReward.Card;
				// The 3D card uses the texture of the card's head sprite.
				presenter.SetCard(properties, spriteLoadingController.GetCardHeadSprite(properties.SpriteIdentifier).texture);
				var playerCard = RootController.Instance.Player.GetCardByName(cardReward.Name);
				progressBar.SetCard(playerCard);
				_onClickedCallback = onClickedCallback;
				coinSparkleEffect.SetActive(false);
				coinRoot.SetActive(false);
			}
			else if (reward.RewardType == RewardType.Coins)
			{
				presenter.SetCurrency(currenciesFrontTexture);
				progressBar.SetCard(null);
				_onClickedCallback = onClickedCallback;
				coinSparkleEffect.SetActive(true);
				coinRoot.SetActive(true);
			}
			else
			{
				// For an unsupported type, the callback and Reward are still stored, and the
				// visuals stay as they were.
				Debug.LogErrorFormat("Trying to present an unsupported reward of type '{0}'.", reward.RewardType);
			}
		}

		public void EnterAfterTime(float seconds, bool ffwd)
		{
			// Starting again cancels the pending enter, so only the latest delay applies.
			if (_enterRoutine != null)
				StopCoroutine(_enterRoutine);

			_enterRoutine = StartCoroutine(CoEnterAfterTime(seconds, ffwd));
		}

		public void Exit()
		{
			if (_enterRoutine != null)
				StopCoroutine(_enterRoutine);

			StopTweener(enterTweener);
			StopTweener(openTweener);
			PlayTweener(exitTweener, false);
			_clickAllowed = false;
		}

		public void Open()
		{
			if (_enterRoutine != null)
				StopCoroutine(_enterRoutine);

			progressBar.SetProgressBar(false);
			StopTweener(enterTweener);
			PlayTweener(openTweener, false);
			StopTweener(exitTweener);
			_clickAllowed = false;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!_clickAllowed)
				return;

			// The presenter passes itself, so one callback can serve several cards.
			_onClickedCallback.Fire(this);
		}

		private IEnumerator CoEnterAfterTime(float seconds, bool ffwd)
		{
			yield return new WaitForSeconds(ffwd ? seconds / ffwdSpeed : seconds);
			PlayTweener(enterTweener, ffwd);
			StopTweener(openTweener);
			StopTweener(exitTweener);
		}

		private void StopTweener(Tweener tweener)
		{
			// Only a playing tweener is stopped and reset; an idle one is left as it is.
			if (tweener.IsPlaying)
			{
				tweener.Stop();
				tweener.Reset(false);
			}
		}

		private void PlayTweener(Tweener tweener, bool fastPlayback = false)
		{
			tweener.Reset(false);
			// After the reset, Play starts only if the tweener is not playing, at speed 1 or at
			// ffwdSpeed for fast playback.
			if (!tweener.IsPlaying)
				tweener.Play(false, fastPlayback ? ffwdSpeed : 1f);
		}
	}
}
