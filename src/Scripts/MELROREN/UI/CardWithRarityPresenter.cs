/*
 * Shows a card's head art, its rarity frame, and a rarity label tinted with the rarity color. A
 * click opens the card info view. SetData also looks up the player's own card by base key, so the
 * click handler has a PlayerCard to pass.
 */
using UnityEngine;
using UnityEngine.UI;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;

namespace MELROREN.UI
{
    public class CardWithRarityPresenter : MonoBehaviour
    {
        [SerializeField]
        Image frameImage;

        [SerializeField]
        Image cardImage;

        [SerializeField]
        CardFrameImages cardRarityImages;

        [SerializeField]
        TMPro.TextMeshProUGUI rarityLabel;

        CardProperties _cardProperties;
        PlayerCard _card;

        public void SetData(CardProperties card) {

            // Passing the same properties object again, by reference, skips the lookup and all
            // sprite and label updates.
            if (_cardProperties == card)
            {
                return;
            }

            _cardProperties = card;

            // The click handler uses this looked-up player card, not the properties passed in.
            _card = RootController.Instance.Player.GetCardByName(_cardProperties.BaseKey);

            frameImage.sprite = cardRarityImages.GetFrameImage2D(card.Rarity);
            cardImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.SpriteIdentifier);
            IXBERO.Localization.TextLocalizer.SetOriginalText(rarityLabel, IXBERO.Localization.Localization.Colored(GlobalUIColors.GetRarityColor(card.Rarity), CalrofenLocalizations.GetRarity(card.Rarity)), true, true);
        }

        public void OnCardClicked()
        {
            // The navigation result is cast, so Show must return a CardInfoViewController for the
            // CardInfo type.
            CardInfoViewController cardInfoViewController = (CardInfoViewController) NavigationController.Instance.Show(ViewController.ViewType.CardInfo);
            // The predicate given to Init returns false for any argument.
            cardInfoViewController.Init(_card, _ => false);
        }
    }
}
