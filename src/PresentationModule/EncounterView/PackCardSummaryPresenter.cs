/*
 * Fills one summary entry from a pack effect. A card effect shows the player's card sprite, rarity
 * frame, collection progress and "+amount". Coin and diamond effects show a fixed sprite with the
 * Common frame and hide the progress bar. The Rarity it records is what PackSummaryPresenter sorts
 * on. A new card also turns on the rays and the scale element and fades the rays in, tinted by
 * rarity.
 */
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Effects;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class PackCardSummaryPresenter : MonoBehaviour
	{
		[SerializeField]
		private CardFrameImages cardRarityImages;
		[SerializeField]
		private Image frontFrame;
		[SerializeField]
		private CardProgressBar progressBar;
		[SerializeField]
		private Image frontImage;
		[SerializeField]
		private Sprite diamondsTexture;
		[SerializeField]
		private Sprite coinsTexture;
		[SerializeField]
		private TextMeshProUGUI amountText;
		[SerializeField, Header("New card elements")]
		private CardRaysPresenter raysPresenter;
		[SerializeField]
		private GameObject raysRoot;
		[SerializeField]
		private ScaleElement scaleElement;

		/// <summary>
		/// Coins and diamonds are recorded as Common, so they sort with the commonest cards. An
		/// unknown effect type leaves the previous value.
		/// </summary>
		public CardProperties.CardRarity Rarity { get; private set; }

		public void SetData(CardPackEffect effect)
		{
			switch (effect.Type)
			{
				case EffectTypes.Card:
					var cardEffect = (CardEffect)effect;
					// The card is found by name in the player's collection, so the progress bar
					// shows the player's own copy.
					var playerCard = RootController.Instance.Player.GetCardByName(cardEffect.Name);
					frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(playerCard.Properties.SpriteIdentifier);
					frontFrame.sprite = cardRarityImages.GetFrameImage2D(playerCard.Rarity);
					progressBar.SetCard(playerCard);
					TextLocalizer.SetOriginalText(amountText, Localization.Format(Localization.Key("plus"), Localization.Integer(effect.Amount)));
					Rarity = playerCard.Rarity;

					// The rays root and the scale element both follow the flag, so a reused entry
					// does not keep effects from an earlier new card.
					var isNew = cardEffect.IsNew;
					raysRoot.SetActive(isNew);
					scaleElement.enabled = isNew;
					if (isNew)
					{
						// For a card effect, SetEffect builds properties from the card name and
						// tints the rays by rarity.
						raysPresenter.SetEffect(effect);
						raysPresenter.FadeIn();
					}
					break;
				case EffectTypes.Coins:
					// Coins and diamonds unbind the card from the progress bar and then hide the
					// bar.
					progressBar.SetCard(null);
					frontImage.sprite = coinsTexture;
					frontFrame.sprite = cardRarityImages.GetFrameImage2D(CardProperties.CardRarity.Common);
					progressBar.SetProgressBar(false);
					TextLocalizer.SetOriginalText(amountText, Localization.Format(Localization.Key("plus"), Localization.Integer(effect.Amount)));
					Rarity = CardProperties.CardRarity.Common;
					raysRoot.SetActive(false);
					scaleElement.enabled = false;
					break;
				case EffectTypes.Diamonds:
					progressBar.SetCard(null);
					frontImage.sprite = diamondsTexture;
					frontFrame.sprite = cardRarityImages.GetFrameImage2D(CardProperties.CardRarity.Common);
					progressBar.SetProgressBar(false);
					TextLocalizer.SetOriginalText(amountText, Localization.Format(Localization.Key("plus"), Localization.Integer(effect.Amount)));
					Rarity = CardProperties.CardRarity.Common;
					raysRoot.SetActive(false);
					scaleElement.enabled = false;
					break;
				default:
					// An unknown type is only logged; the entry keeps whatever it showed before.
					Debug.LogErrorFormat("ArgumentOutOfRange: {0}", effect);
					break;
			}
		}
	}
}
