/*
 * Textures a 3D card mesh in one of two ways. Cards get rarity-based frame and back textures plus
 * card art. Currencies get the currency frame textures instead. The front mesh uses material slot
 * 0 for the frame and slot 1 for the art, and SetColor tints both slots. Either mesh may be left
 * unassigned and is then skipped.
 */
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.UI
{
    public class Generic3DCardPresenter : MonoBehaviour
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that this gets assigned in the editor
        [SerializeField, Header("Meshes")]
        MeshRenderer frontImage;
        [SerializeField]
        MeshRenderer backImage;

        [SerializeField, Header("Texture locations")]
        CardFrameImages cardFrames;

        public void SetCard(CardProperties card, Texture cardTexture)
        {
            CardProperties.CardRarity rarity = card.Rarity;
            if (frontImage != null)
            {
                // Renderer.materials gives this renderer its own material instances, so these
                // textures do not change other renderers that share the material.
                frontImage.materials[0].mainTexture = cardFrames.GetFrameImage3D(rarity);
                // A null art texture leaves whatever art was already in slot 1.
                if (cardTexture != null)
                {
                    frontImage.materials[1].mainTexture = cardTexture;
                }
            }
            if (backImage != null)
            {
                backImage.materials[0].mainTexture = cardFrames.GetBackImage3D(rarity);
            }
            // SetCard resets the tint to white. SetCurrency leaves the current tint unchanged.
            SetColor(Color.white);
        }

        public void SetCurrency(Texture currencyTexture)
        {
            if (frontImage != null)
            {
                frontImage.materials[0].mainTexture = cardFrames.GetCurrencyFrameImage3D();
                if (currencyTexture != null)
                {
                    frontImage.materials[1].mainTexture = currencyTexture;
                }
            }
            if (backImage != null && backImage.materials.Length >= 1)
            {
                backImage.materials[0].mainTexture = cardFrames.GetCurrencyBackImage3D();
            }
        }

        public void SetColor(Color color)
        {
            if (frontImage != null)
            {
                frontImage.materials[0].color = color;
                frontImage.materials[1].color = color;
            }
        }
    }
}
