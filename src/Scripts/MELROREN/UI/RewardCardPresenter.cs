/*
 * Shows a reward card's head art and rarity frame from its properties. A click opens a
 * CardInfoAlert for those properties, always at level 1.
 */
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Properties;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class RewardCardPresenter : MonoBehaviour
    {
        [SerializeField]
        Image backgroundRarityImage;

        [SerializeField]
        Image cardImage;

        [SerializeField]
        CardFrameImages cardRarityImages;

        public CardProperties Card { get; private set; }

        public void SetCard(CardProperties card)
        {
            Card = card;
            cardImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.SpriteIdentifier);
            backgroundRarityImage.sprite = cardRarityImages.GetFrameImage2D(card.Rarity);
        }

        public void OnCardClicked()
        {
            // The lambda initializes the alert with the stored properties at the fixed level 1.
            AlertController.Instance.Show<CardInfoAlert>(
                (alert) =>
                {
                    alert.Init(Card, 1);
                },
                null);
        }
    }
}
