/*
 * Serves the artwork for card frames and card backs from arrays assigned in the Unity inspector,
 * indexed by the rarity's integer value. Currency cards have no rarity, so they get a single frame
 * texture and a single back texture.
 */
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN
{
    /// <summary>
    /// The frame and back images of cards, per rarity (in the order of CardProperties.CardRarity), flat (2D) and on card meshes (3D), and those of currency cards.
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObjects/CardFrameImages")]
    public class CardFrameImages : ScriptableObject
    {
        /// <summary>
        /// Each array needs one entry per rarity, in enum order; a rarity past the end throws
        /// IndexOutOfRangeException, and an unassigned slot comes back as null.
        /// </summary>
        [SerializeField, Header("2D")] private Sprite[] frameImages2D;
        [SerializeField] private Sprite[] backImages2D;
        [SerializeField, Header("3D")] private Texture2D[] frameImages3D;
        [SerializeField] private Texture2D[] backImages3D;
        [SerializeField, Header("Currency")] private Texture2D currencyFrameImage3D;
        [SerializeField] private Texture2D currencyBackImage3D;

        public Sprite GetFrameImage2D(CardProperties.CardRarity rarity)
        {
            // Casting the enum gives the index directly, so the rarity whose value is 2 reads
            // frameImages2D[2].
            return frameImages2D[(int)rarity];
        }

        public Sprite GetBackImage2D(CardProperties.CardRarity rarity)
        {
            return backImages2D[(int)rarity];
        }

        public Texture2D GetFrameImage3D(CardProperties.CardRarity rarity)
        {
            return frameImages3D[(int)rarity];
        }

        public Texture2D GetBackImage3D(CardProperties.CardRarity rarity)
        {
            return backImages3D[(int)rarity];
        }

        public Texture2D GetCurrencyFrameImage3D()
        {
            return currencyFrameImage3D;
        }

        public Texture2D GetCurrencyBackImage3D()
        {
            return currencyBackImage3D;
        }
    }
}
