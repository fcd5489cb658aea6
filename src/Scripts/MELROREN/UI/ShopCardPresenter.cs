/*
 * Shows a shop card's head art, rarity frame and rarity label, and passes the player card on to
 * its progress bar.
 */
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class ShopCardPresenter : MonoBehaviour
    {
        [SerializeField]
        Image frontFrame;

        [SerializeField]
        CardFrameImages cardRarityImages;

        [SerializeField]
        Image frontImage;

        [SerializeField]
        TMPro.TextMeshProUGUI rarityLabel;

        [SerializeField]
        CardProgressBar progressBar;

        public PlayerCard Card { get; private set; }

        public void SetCard(PlayerCard card)
        {
            Card = card;
            progressBar.SetCard(card);

            // The sprite comes from the card's properties, while the frame and label use the
            // card's rarity.
            frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.Properties.SpriteIdentifier);
            frontFrame.sprite = cardRarityImages.GetFrameImage2D(card.Rarity);
            IXBERO.Localization.TextLocalizer.SetOriginalText(rarityLabel, CalrofenLocalizations.GetRarity(card.Rarity), true, true);
        }
    }
}
