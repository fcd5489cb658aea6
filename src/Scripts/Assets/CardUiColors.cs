/*
 * Stores one colour per card rarity (common, rare, epic, legendary) and a second, additive colour
 * per rarity, all set on an inspector asset.
 */
using UnityEngine;

namespace MELROREN
{
    [CreateAssetMenu(menuName = "ScriptableObjects/CardRarityUiColors")]
    public class CardUiColors : ScriptableObject
    {
        [SerializeField] public Color common;
        [SerializeField] public Color rare;
        [SerializeField] public Color epic;
        [SerializeField] public Color legendary;

        [SerializeField, Space(8)] public Color commonAdditive;
        [SerializeField] public Color rareAdditive;
        [SerializeField] public Color epicAdditive;
        [SerializeField] public Color legendaryAdditive;
    }
}
