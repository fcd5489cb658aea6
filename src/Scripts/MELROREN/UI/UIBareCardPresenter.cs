/*
 * Base card presenter that records the player card and sets its head sprite and rarity frame.
 * UICardPresenter overrides SetCard and calls this version first.
 */
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;
using MELROREN.Controller;

namespace MELROREN.UI
{
    public class UIBareCardPresenter : MonoBehaviour
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor
        [SerializeField]
        protected Image backImage;

        [SerializeField]
        protected CardFrameImages cardRarityImages;

        [SerializeField]
        protected Image frontImage;
        #pragma warning restore 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor

        public MELROREN.Model.PlayerCard Card { get; private set; }

        public virtual void SetCard(PlayerCard card)
        {
            // Card is stored before any sprite lookup, so it is set even if one of those calls
            // fails.
            Card = card;

            // The head sprite is looked up by the properties' sprite identifier through the shared
            // sprite loading controller.
            frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.Properties.SpriteIdentifier);
            backImage.sprite = cardRarityImages.GetFrameImage2D(card.Rarity);

        }
    }
}
