/*
 * Tints a rays image and its background from a pack effect or a rarity, and drives an Animator
 * with fade triggers. FadeIn stores an optional callback and sets the trigger. Update checks every
 * frame and calls the callback once the animator reports the FadeIn state, then clears it so it
 * runs only once. Whatever colour SetEffect or SetRarity gives the image is copied to the
 * background, so both always match.
 */
using System;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class CardRaysPresenter : MonoBehaviour
	{
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private Image image;
		[SerializeField]
		private Image backgroundImage;
		[SerializeField]
		private Color coinsColor;
		[SerializeField]
		private Color diamondsColor;

		/// <summary>
		/// Callback waiting for the FadeIn state, or null when nothing waits. A second FadeIn
		/// before that state is reached replaces the earlier callback, and the earlier one never
		/// runs.
		/// </summary>
		private Action _fadingInCallback;

		/// <summary>
		/// The state and the trigger share the name "FadeIn", so this hash equals
		/// FadeInTriggerHash; the two fields only separate the roles.
		/// </summary>
		private static readonly int FadeInStateShortNameHash = Animator.StringToHash("FadeIn");

		private static readonly int FadeInTriggerHash = Animator.StringToHash("FadeIn");

		private static readonly int FadeOutTriggerHash = Animator.StringToHash("FadeOut");

		private static readonly int SkipFadeInDelayTriggerHash = Animator.StringToHash("SkipFadeInDelay");

		protected void Update()
		{
			if (_fadingInCallback != null && animator.IsInState(FadeInStateShortNameHash))
			{
				_fadingInCallback.Invoke();
				_fadingInCallback = null;
			}
		}

		public void SetEffect(CardPackEffect effect)
		{
			// For any other effect type the image colour is left as it was, and the background
			// still copies it.
			if (effect.Type == EffectTypes.Coins)
			{
				image.color = coinsColor;
			}
			else if (effect.Type == EffectTypes.Diamonds)
			{
				image.color = diamondsColor;
			}
			else if (effect.Type == EffectTypes.Card)
			{
				// The rarity comes from properties built from the effect's card name.
				CardProperties cardProperties = new CardProperties(((CardEffect)effect).Name);
				image.color = GlobalUIColors.GetAdditiveRarityColor(cardProperties.Rarity);
			}
			backgroundImage.color = image.color;
		}

		public void SetRarity(CardProperties.CardRarity rarity)
		{
			image.color = GlobalUIColors.GetAdditiveRarityColor(rarity);
			backgroundImage.color = image.color;
		}

		public void FadeIn(Action fadedInCallback = null)
		{
			_fadingInCallback = fadedInCallback;
			animator.SetTrigger(FadeInTriggerHash);
		}

		public void FadeOut()
		{
			animator.SetTrigger(FadeOutTriggerHash);
		}

		public void SkipFadeInDelay()
		{
			animator.SetTrigger(SkipFadeInDelayTriggerHash);
		}
	}
}
