/*
 * Shows one card-pack reward on screen. SetData picks diamonds, coins or a card by the effect
 * type, then sets the 3D card face, the currency image, the sparkle objects and a sound delayed by
 * the reveal time. For a card marked new, a coroutine counts down before turning on the new-card
 * effect, and SkipEnterAnimation shortens that countdown. CoLeaveAndDestroy stops the countdown,
 * plays the leave animation and then destroys the object.
 */
using System.Collections;
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class PackCardPresenter : MonoBehaviour
	{
		/// <summary>
		/// Delay for the reveal sounds and the default countdown before the new-card effect
		/// appears.
		/// </summary>
		private const float RevealAnimationTime = 0.75f;
		/// <summary>
		/// Upper bound on the countdown that is left once the enter animation is skipped.
		/// </summary>
		private const float RevealSkipTransitionTime = 0.05f;
		private const float LeaveDelay = 0.4f;

		private static readonly int EnterStateShortNameHash = Animator.StringToHash("enter");
		private static readonly int LeaveStateShortNameHash = Animator.StringToHash("leave");

		private static readonly int SkipTriggerHash = Animator.StringToHash("Skip");
		private static readonly int LeaveTriggerHash = Animator.StringToHash("Leave");

		[SerializeField, Header("Card")]
		private Generic3DCardPresenter cardPresenter;
		[SerializeField]
		private TraitIconController traitIcons;
		[SerializeField]
		private Image currenciesImage;
		[SerializeField]
		private Texture2D currenciesFrontTexture;
		[SerializeField]
		private Sprite coinsTexture;
		[SerializeField]
		private Sprite diamondsTexture;
		[SerializeField, Header("Animation")]
		private Animator animator;
		[SerializeField]
		private GameObject coinSparkleEffect;
		[SerializeField]
		private GameObject diamondSparkleEffect;
		[SerializeField]
		private GameObject newCardEffect;

		/// <summary>
		/// Read only by PlayNewCardEffect when it starts, so it must be set before that coroutine
		/// is started.
		/// </summary>
		private bool _showNewCardEffect;
		/// <summary>
		/// Shared countdown: PlayNewCardEffect decrements it each frame, and SkipEnterAnimation can
		/// lower it at any time.
		/// </summary>
		private float _showNewCardDelayTimeLeft;
		/// <summary>
		/// Kept so that CoLeaveAndDestroy can stop the pending effect.
		/// </summary>
		private IEnumerator _showNewCardRoutine;

		public Animator AnimationController => animator;

		public bool IsInEnteringState => animator.IsInState(EnterStateShortNameHash);

		public void SetData(CardPackEffect effect)
		{
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved);

			if (effect.Type == EffectTypes.Diamonds)
			{
				cardPresenter.SetCurrency(currenciesFrontTexture);
				coinSparkleEffect.SetActive(false);
				diamondSparkleEffect.SetActive(true);
				newCardEffect.SetActive(false);
				_showNewCardEffect = false;
				
				currenciesImage.enabled = true;
				currenciesImage.sprite = diamondsTexture;
				AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.DiamondsAdded, RevealAnimationTime);
			}
			else if (effect.Type == EffectTypes.Coins)
			{
				cardPresenter.SetCurrency(currenciesFrontTexture);
				coinSparkleEffect.SetActive(true);
				diamondSparkleEffect.SetActive(false);
				newCardEffect.SetActive(false);
				_showNewCardEffect = false;

				currenciesImage.enabled = true;
				currenciesImage.sprite = coinsTexture;
				AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CoinsAdded, RevealAnimationTime);
			}
			else if (effect.Type == EffectTypes.Card)
			{
				CardEffect cardEffect = (CardEffect)effect;
				var playerCard = RootController.Instance.Player.GetCardByName(cardEffect.Name);
				CardProperties cardProperties = playerCard.Properties;
				cardPresenter.SetCard(cardProperties, RootController.Instance.CardSpriteLoadingController.GetCardFullSprite(cardProperties.SpriteIdentifier).texture);
				traitIcons.Initialize(cardProperties, playerCard.Level, false, -1);

				coinSparkleEffect.SetActive(false);
				diamondSparkleEffect.SetActive(false);
				newCardEffect.SetActive(false);
				_showNewCardEffect = cardEffect.IsNew;
				// Always started for a card; when IsNew is false the coroutine ends on its first
				// step and the effect stays off.
				StartCoroutine(_showNewCardRoutine = PlayNewCardEffect());
				
				// Cards show their art on the card face, so the currency overlay is hidden.
				currenciesImage.enabled = false;
				AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved, RevealAnimationTime);
			}
		}

		public void SkipEnterAnimation()
		{
			animator.SetTrigger(SkipTriggerHash);
			// Mathf.Min only lowers the countdown: with 0.5 s left it becomes 0.05 s, while 0.02 s
			// stays 0.02 s and a finished countdown stays at 0 or below.
			_showNewCardDelayTimeLeft = Mathf.Min(_showNewCardDelayTimeLeft, RevealSkipTransitionTime);
		}

		public IEnumerator CoLeaveAndDestroy(bool immediately)
		{
			// Stopped first so that the new-card effect cannot switch on while the card is
			// leaving.
			StopNewCardEffectRoutine();

			if (!immediately)
				yield return new WaitForSeconds(LeaveDelay);

			animator.SetTrigger(LeaveTriggerHash);
			// Polled once per frame until the animator reports the leave state with these
			// arguments.
			while (!animator.IsInState(LeaveStateShortNameHash, 0, true, 1f))
				yield return null;

			// The final yield runs after Destroy, so a caller waiting on this coroutine resumes
			// one frame later.
			Destroy(gameObject);
			yield return null;
		}

		private IEnumerator PlayNewCardEffect()
		{
			if (!_showNewCardEffect)
				yield break;

			_showNewCardDelayTimeLeft = RevealAnimationTime;
			while (_showNewCardDelayTimeLeft > 0f)
			{
				// Uses scaled frame time, so the countdown follows Time.timeScale.
				_showNewCardDelayTimeLeft -= Time.deltaTime;
				yield return null;
			}

			newCardEffect.SetActive(true);
		}

		private void StopNewCardEffectRoutine()
		{
			if (_showNewCardRoutine != null)
				StopCoroutine(_showNewCardRoutine);
		}
	}
}
