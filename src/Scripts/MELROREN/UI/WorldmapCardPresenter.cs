/*
 * Shows a card on the world map with its art and its front and back rarity frames. Two transition
 * methods turn it about the Y axis through the animation curve, up to 90 degrees. A click opens a
 * CardInfoAlert for the card at level 1.
 */
using UnityEngine;
using UnityEngine.UI;
using MELROREN.Properties;

namespace MELROREN.UI
{
    public class WorldmapCardPresenter : MonoBehaviour
    {
        [SerializeField]
        Image backImage;

        [SerializeField]
        Image frontImage;

        [SerializeField]
        Image cardImage;

        [SerializeField]
        CardFrameImages cardRarityImages;

        [SerializeField]
        AnimationCurve transitionCurve;

        public CardProperties Card { get; private set; }

        public void SetCard(CardProperties card)
        {
			Card = card;
			cardImage.sprite = MELROREN.Controller.RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.SpriteIdentifier);
			frontImage.sprite = cardRarityImages.GetFrameImage2D(card.Rarity);
			backImage.sprite = cardRarityImages.GetBackImage2D(card.Rarity);
        }

		public void SetInTransitionTime(float t){
			// The input is reversed, so with a curve from 0 to 1 the turn goes from 90 to 0
			// degrees. Example with a linear curve: t of 0.25 gives 0.75, which is 67.5 degrees.
			t = transitionCurve.Evaluate (1.0f - t);
			transform.localRotation = Quaternion.AngleAxis (t * 90.0f, Vector3.up);
		}

		public void SetOutTransitionTime(float t){
			// The out transition is not reversed, so t from 0 to 1 turns the card away through the
			// curve toward 90 degrees.
			t = transitionCurve.Evaluate (t);
			transform.localRotation = Quaternion.AngleAxis (t * 90.0f, Vector3.up);
		}

        public void OnCardClicked()
        {
            IXBERO.AlertSystem.AlertController.Instance.Show<CardInfoAlert>(
                (alert) =>
                {
                    // Always opens the info alert at level 1, whatever level the player owns.
                    alert.Init(Card, 1);
                },
                null);
        }
    }
}
