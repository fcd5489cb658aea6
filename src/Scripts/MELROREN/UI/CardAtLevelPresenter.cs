/*
 * Draws a card preview at a chosen level from its properties, with no player card involved. Attack
 * and health come from the card's per-level values, not a stored level. The whole card is then
 * scaled evenly to a requested width.
 */
using IXBERO.Localization;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.Properties;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// A card as it is at a level: picture, frame, level, energy cost, attack, health and traits, scaled to a width.
    /// </summary>
    public class CardAtLevelPresenter : MonoBehaviour
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that field is assigned in the editor
        [SerializeField]
        Image cardImage;
        [SerializeField]
        Image frameImage;
        [SerializeField]
        CardFrameImages cardFrameImages;
        [SerializeField]
        TextMeshProUGUI levelLabel;
        [SerializeField]
        TextMeshProUGUI energyLabel;
        [SerializeField]
        TextMeshProUGUI attackLabel;
        [SerializeField]
        TextMeshProUGUI healthLabel;
        [SerializeField]
        TraitIconController traitIcons;
        #pragma warning restore 0649

        public void SetCard(CardProperties card, int level, float width)
        {
            cardImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardFullSprite(card.SpriteIdentifier);
            frameImage.sprite = cardFrameImages.GetFrameImage2D(card.Rarity);
            // The label uses the same format as the collection card, the localized capitalized
            // word for level followed by the number.
            levelLabel.SetOriginalText(Localization.Format("{0} {1}", Localization.FirstCharToUpper(Localization.Key("level")), Localization.Integer(level)));
            energyLabel.SetOriginalText(Localization.Integer(card.EnergyCost));
            attackLabel.SetOriginalText(Localization.Integer(card.GetAttackAtLevel(level)));
            healthLabel.SetOriginalText(Localization.Integer(card.GetHealthAtLevel(level)));
            traitIcons.Initialize(card, level, false);

            var rectTransform = (RectTransform)transform;
            // Scale is the wanted width over the rect's own width. For example, a 200-wide rect
            // asked for width 100 gets scale 0.5 on x and y, and z stays 1.
            float scale = width / rectTransform.rect.width;
            rectTransform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
