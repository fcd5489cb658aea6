/*
 * Maps a card rarity to a UI color, either plain or additive, taken from a color set serialized on
 * one scene object. Both lookups first find that object lazily through a static cache, so an
 * instance must exist in the loaded scene before either is called.
 */
using UnityEngine;
using static MELROREN.Properties.CardProperties;

namespace MELROREN.UI {
    public class GlobalUIColors : MonoBehaviour
    {
        [SerializeField] private CardUiColors colors;
        /// <summary>
        /// Cached scene instance. It is searched for again whenever it compares equal to null,
        /// which includes after the object has been destroyed.
        /// </summary>
        private static GlobalUIColors _instance;

        public static Color GetRarityColor(CardRarity rarity)
        {
            FindSelf();
            switch (rarity)
            {
                case CardRarity.Common:
                    return _instance.colors.common;
                case CardRarity.Epic:
                    return _instance.colors.epic;
                case CardRarity.Rare:
                    return _instance.colors.rare;
                case CardRarity.Legendary:
                    return _instance.colors.legendary;
                // Any other rarity value logs an error and falls back to red.
                default:
                    Debug.LogErrorFormat("There's no UI color set for rarity {0}", rarity);
                    return Color.red;
            }
        }
        
        public static Color GetAdditiveRarityColor(CardRarity rarity)
        {
            FindSelf();
            switch (rarity)
            {
                case CardRarity.Common:
                    return _instance.colors.commonAdditive;
                case CardRarity.Epic:
                    return _instance.colors.epicAdditive;
                case CardRarity.Rare:
                    return _instance.colors.rareAdditive;
                case CardRarity.Legendary:
                    return _instance.colors.legendaryAdditive;
                default:
                    Debug.LogErrorFormat("There's no UI color set for rarity {0}", rarity);
                    return Color.red;
            }
        }

        private static void FindSelf()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GlobalUIColors>();
            }
        }
    }
}
