/*
 * Holds three pieces of art for each card pack family: a small sprite, a large sprite and a
 * texture, assigned on an editor-created asset. It maps each CardPackType to one of those
 * families. The three lookup methods use the same case grouping, so a pack type resolves to the
 * same family whichever image is asked for. Several pack types share one family's art, and any
 * type not listed in a switch yields null.
 */
using MELROREN.CardPacks;
using UnityEngine;

namespace MELROREN
{
    /// <summary>
    /// CreateAssetMenu adds a ScriptableObjects/CardPackImages entry to the editor's create menu,
    /// and the sprites and textures are assigned on that asset in the inspector rather than in
    /// code.
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObjects/CardPackImages")]
    public class CardPackImages : ScriptableObject
    {
        /// <summary>
        /// Each Header starts an inspector group of three fields: small sprite, large sprite, then
        /// texture. Every family follows that order.
        /// </summary>
        [SerializeField, Header("Bronze")] private Sprite bronzeSmall;
        [SerializeField] private Sprite bronzeLarge;
        [SerializeField] private Texture2D bronzeTexture;
        [SerializeField, Header("Silver")] private Sprite silverSmall;
        [SerializeField] private Sprite silverLarge;
        [SerializeField] private Texture2D silverTexture;
        [SerializeField, Header("Gold")] private Sprite goldSmall;
        [SerializeField] private Sprite goldLarge;
        [SerializeField] private Texture2D goldTexture;
        [SerializeField, Header("Platinum")] private Sprite platinumSmall;
        [SerializeField] private Sprite platinumLarge;
        [SerializeField] private Texture2D platinumTexture;
        [SerializeField, Header("Titanium")] private Sprite titaniumSmall;
        [SerializeField] private Sprite titaniumLarge;
        [SerializeField] private Texture2D titaniumTexture;
        /// <summary>
        /// The Free family is also returned for the two tutorial packs and for Custom packs, so
        /// those types have no art of their own.
        /// </summary>
        [SerializeField, Header("Free")] private Sprite freeSmall;
        [SerializeField] private Sprite freeLarge;
        [SerializeField] private Texture2D freeTexture;
        [SerializeField, Header("Victory")] private Sprite victorySmall;
        [SerializeField] private Sprite victoryLarge;
        [SerializeField] private Texture2D victoryTexture;
        [SerializeField, Header("Feline")] private Sprite felineSmall;
        [SerializeField] private Sprite felineLarge;
        [SerializeField] private Texture2D felineTexture;
        /// <summary>
        /// One set of coin pack art serves all twelve CoinPack types, because none of the lookups
        /// tells them apart.
        /// </summary>
        [SerializeField, Header("Coin")] private Sprite coinPackSmall;
        [SerializeField] private Sprite coinPackLarge;
        [SerializeField] private Texture2D coinPackTexture;

        /// <summary>
        /// Returns the small sprite by switching on the pack type to find its family. For example,
        /// EnduranceGold falls through to the Gold case and yields goldSmall. Any type outside the
        /// listed cases gets null, so callers must cope with a missing sprite.
        /// </summary>
        public Sprite GetSmallSprite(CardPackType type)
        {
            switch (type)
            {
                case CardPackType.Bronze:
                // Each Endurance tier reuses the art of the matching standard tier. Titanium has
                // no endurance case here.
                case CardPackType.EnduranceBronze:
                    return bronzeSmall;
                case CardPackType.Silver:
                case CardPackType.EnduranceSilver:
                    return silverSmall;
                case CardPackType.Gold:
                case CardPackType.EnduranceGold:
                    return goldSmall;
                case CardPackType.Platinum:
                case CardPackType.EndurancePlatinum:
                    return platinumSmall;
                case CardPackType.Titanium:
                    return titaniumSmall;
                case CardPackType.Free:
                case CardPackType.Tutorial1:
                case CardPackType.Tutorial2:
                case CardPackType.Custom:
                    return freeSmall;
                case CardPackType.Victories:
                    return victorySmall;
                case CardPackType.Feline:
                    return felineSmall;
                case CardPackType.CoinPack1:
                case CardPackType.CoinPack2:
                case CardPackType.CoinPack3:
                case CardPackType.CoinPack4:
                case CardPackType.CoinPack5:
                case CardPackType.CoinPack6:
                case CardPackType.CoinPack7:
                case CardPackType.CoinPack8:
                case CardPackType.CoinPack9:
                case CardPackType.CoinPack10:
                case CardPackType.CoinPack11:
                case CardPackType.CoinPack12:
                    return coinPackSmall;
                // Reached by any CardPackType not listed above, including values added to the enum
                // later. Such a type shows no image until a case is added here and in the other
                // two lookups.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the same grouping as GetSmallSprite but returns the large sprite. Keep this switch,
        /// GetSmallSprite and GetTexture in step when a pack type or family changes, because a type
        /// mapped differently in one of them would show mismatched art.
        /// </summary>
        public Sprite GetLargeSprite(CardPackType type)
        {
            switch (type)
            {
                case CardPackType.Bronze:
                case CardPackType.EnduranceBronze:
                    return bronzeLarge;
                case CardPackType.Silver:
                case CardPackType.EnduranceSilver:
                    return silverLarge;
                case CardPackType.Gold:
                case CardPackType.EnduranceGold:
                    return goldLarge;
                case CardPackType.Platinum:
                case CardPackType.EndurancePlatinum:
                    return platinumLarge;
                case CardPackType.Titanium:
                    return titaniumLarge;
                case CardPackType.Free:
                case CardPackType.Tutorial1:
                case CardPackType.Tutorial2:
                case CardPackType.Custom:
                    return freeLarge;
                case CardPackType.Victories:
                    return victoryLarge;
                case CardPackType.Feline:
                    return felineLarge;
                case CardPackType.CoinPack1:
                case CardPackType.CoinPack2:
                case CardPackType.CoinPack3:
                case CardPackType.CoinPack4:
                case CardPackType.CoinPack5:
                case CardPackType.CoinPack6:
                case CardPackType.CoinPack7:
                case CardPackType.CoinPack8:
                case CardPackType.CoinPack9:
                case CardPackType.CoinPack10:
                case CardPackType.CoinPack11:
                case CardPackType.CoinPack12:
                    return coinPackLarge;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the family's Texture2D using the same grouping, for callers that need a texture
        /// rather than a sprite.
        /// </summary>
        public Texture2D GetTexture(CardPackType type)
        {
            switch (type)
            {
                case CardPackType.Bronze:
                case CardPackType.EnduranceBronze:
                    return bronzeTexture;
                case CardPackType.Silver:
                case CardPackType.EnduranceSilver:
                    return silverTexture;
                case CardPackType.Gold:
                case CardPackType.EnduranceGold:
                    return goldTexture;
                case CardPackType.Platinum:
                case CardPackType.EndurancePlatinum:
                    return platinumTexture;
                case CardPackType.Titanium:
                    return titaniumTexture;
                case CardPackType.Free:
                case CardPackType.Tutorial1:
                case CardPackType.Tutorial2:
                case CardPackType.Custom:
                    return freeTexture;
                case CardPackType.Victories:
                    return victoryTexture;
                case CardPackType.Feline:
                    return felineTexture;
                case CardPackType.CoinPack1:
                case CardPackType.CoinPack2:
                case CardPackType.CoinPack3:
                case CardPackType.CoinPack4:
                case CardPackType.CoinPack5:
                case CardPackType.CoinPack6:
                case CardPackType.CoinPack7:
                case CardPackType.CoinPack8:
                case CardPackType.CoinPack9:
                case CardPackType.CoinPack10:
                case CardPackType.CoinPack11:
                case CardPackType.CoinPack12:
                    return coinPackTexture;
                // Unlisted types get null here as well.
                default:
                    return null;
            }
        }
    }
}
