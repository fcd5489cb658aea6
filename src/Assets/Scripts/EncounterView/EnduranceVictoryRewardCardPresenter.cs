/*
 * Shows one reward card: head sprite, rarity frame and back, and a "+amount" text, built from a
 * CardEffect. The card is looked up by name in the player's collection. Animator triggers are
 * passed through by name. SetCardToShowOnHidden queues another effect, and OnHidden applies it, so
 * the face can change while the card is hidden.
 */
using MELROREN.CardPacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Model;

namespace MELROREN.UI
{
	public class EnduranceVictoryRewardCardPresenter : MonoBehaviour
	{
		[SerializeField]
		private CardFrameImages cardRarityImages;
		[SerializeField]
		private Image frontFrame;
		[SerializeField]
		private Image backFrame;
		[SerializeField]
		private Image frontImage;
		[SerializeField]
		private TextMeshProUGUI amountText;
		[SerializeField]
		private Animator animator;

		private CardEffect _cardToShowOnHidden;

		public void SetData(CardEffect effect)
		{
			// The player's copy gives the sprite identifier and rarity; the effect gives only the
			// name and the amount.
			PlayerCard cardByName = RootController.Instance.Player.GetCardByName(effect.Name);
			frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(cardByName.Properties.SpriteIdentifier);
			frontFrame.sprite = cardRarityImages.GetFrameImage2D(cardByName.Rarity);
			backFrame.sprite = cardRarityImages.GetBackImage2D(cardByName.Rarity);
			TextLocalizer.SetOriginalText(amountText, Localization.Format(Localization.Key("plus"), Localization.Integer(effect.Amount)));
		}

		public void SetCardToShowOnHidden(CardEffect effect)
		{
			_cardToShowOnHidden = effect;
		}

		public void SetTrigger(string trigger)
		{
			animator.SetTrigger(trigger);
		}

		public void ResetTrigger(string trigger)
		{
			animator.ResetTrigger(trigger);
		}

		/// <summary>
		/// SetCardToShowOnHidden must have been called first, or SetData receives null.
		/// </summary>
		public void OnHidden()
		{
			SetData(_cardToShowOnHidden);
		}
	}
}
