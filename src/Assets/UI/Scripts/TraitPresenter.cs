/*
 * Fills a trait row with the localized trait name and an icon chosen for the trait. For
 * multiple-attack and heal traits, the icon depends on which directions the card can target at the
 * given level. The unlocked text and the tweener object are active only when justUnlocked is true.
 * Traits not handled in the switch, and direction sets with no matching sprite, leave the image's
 * current sprite unchanged.
 */
using MELROREN.Properties;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class TraitPresenter : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI traitName;

        [SerializeField]
        GameObject traitUnlockedText;

        [SerializeField]
        Image traitIcon;

        [SerializeField]
        GameObject tweener;

        [Header("Sprites")]
        [SerializeField]
        Sprite strikeBackSprite;
        [SerializeField]
        Sprite shieldSprite;
        [SerializeField]
        Sprite ambushSprite;
        [SerializeField]
        Sprite fastAttackerSprite;
        [SerializeField]
        Sprite rampageSprite;
        [SerializeField]
        Sprite reviveSprite;
        [SerializeField]
        Sprite energizeSprite;
        [SerializeField]
        Sprite drainSprite;
        [SerializeField]
        Sprite stunSprite;
        [SerializeField]
        Sprite poisonSprite;

        /// <summary>
        /// Suffix letters name the directions covered, L, M and R, matching the left, middle and
        /// right checks in SetData.
        /// </summary>
        [Header("Multiple Attacks")]
        [SerializeField]
        Sprite multipleAttackLMSprite;
        [SerializeField]
        Sprite multipleAttackMRSprite;
        [SerializeField]
        Sprite multipleAttackLRSprite;
        [SerializeField]
        Sprite multipleAttackLMRSprite;

        [Header("Heals")]
        [SerializeField]
        Sprite healLSprite;
        [SerializeField]
        Sprite healRSprite;
        [SerializeField]
        Sprite healLRSprite;

        public void SetData(CardProperties.Trait trait, CardProperties cardProperties, int cardLevel, bool justUnlocked)
        {
            traitUnlockedText.SetActive(justUnlocked);
            tweener.SetActive(justUnlocked);

            this.traitName.SetOriginalText(CalrofenLocalizations.GetTraitName(trait), true, true);

            // There is no default case, so any other trait value keeps the previous icon.
            switch (trait)
            {
                case CardProperties.Trait.StrikeBack:
                    this.SetSprite(this.strikeBackSprite);
                    break;
                case CardProperties.Trait.Shield:
                    this.SetSprite(this.shieldSprite);
                    break;
                case CardProperties.Trait.Revive:
                    this.SetSprite(this.reviveSprite);
                    break;
                case CardProperties.Trait.Rampage:
                    this.SetSprite(this.rampageSprite);
                    break;
                case CardProperties.Trait.Ambush:
                    this.SetSprite(this.ambushSprite);
                    break;
                case CardProperties.Trait.FastAttacker:
                    this.SetSprite(this.fastAttackerSprite);
                    break;
                case CardProperties.Trait.Energize:
                    this.SetSprite(this.energizeSprite);
                    break;
                case CardProperties.Trait.Drain:
                    this.SetSprite(this.drainSprite);
                    break;
                case CardProperties.Trait.Stun:
                    this.SetSprite(this.stunSprite);
                    break;
                case CardProperties.Trait.Poison:
                    this.SetSprite(this.poisonSprite);
                    break;
                case CardProperties.Trait.MultipleAttackDirections:
                    // cardLevel is passed through, so the icon reflects the directions the card
                    // has at that level rather than at its current level.
                    bool canAttackLeft = cardProperties.CanAttackDirectionAtLevel(CardProperties.Direction.Left, cardLevel);
                    bool canAttackMiddle = cardProperties.CanAttackDirectionAtLevel(CardProperties.Direction.Middle, cardLevel);
                    bool canAttackRight = cardProperties.CanAttackDirectionAtLevel(CardProperties.Direction.Right, cardLevel);

                    // The directions are packed as bits: left is 4, middle is 2 and right is 1.
                    // For example, left and right give 4 | 1 = 5, which picks the LR sprite. The
                    // values 0, 1, 2 and 4 (one direction or none) have no sprite and only log an
                    // error.
                    int attackConfigurationId = 0;
                    attackConfigurationId |= canAttackLeft ? 4 : 0;
                    attackConfigurationId |= canAttackMiddle ? 2 : 0;
                    attackConfigurationId |= canAttackRight ? 1 : 0;

                    if (attackConfigurationId == 7)
                    {
                        this.SetSprite(this.multipleAttackLMRSprite);
                    }
                    else if (attackConfigurationId == 6)
                    {
                        this.SetSprite(this.multipleAttackLMSprite);
                    }
                    else if (attackConfigurationId == 5)
                    {
                        this.SetSprite(this.multipleAttackLRSprite);
                    }
                    else if (attackConfigurationId == 3)
                    {
                        this.SetSprite(this.multipleAttackMRSprite);
                    }
                    else
                    {
                        Debug.LogErrorFormat("I don't have an icon for the following multiple attack directions configuration: L: {0}, M: {1}, R: {2}", canAttackLeft, canAttackMiddle, canAttackRight);
                    }
                    break;
                case CardProperties.Trait.Heal:
                    bool canHealLeft = cardProperties.CanHealDirectionAtLevel(CardProperties.Direction.Left, cardLevel);
                    bool canHealRight = cardProperties.CanHealDirectionAtLevel(CardProperties.Direction.Right, cardLevel);

                    // Left is 2 and right is 1, so both give 3. A value of 0 means neither side,
                    // which logs an error and keeps the old icon.
                    int healConfigurationId = 0;
                    healConfigurationId |= canHealLeft ? 2 : 0;
                    healConfigurationId |= canHealRight ? 1 : 0;

                    if (healConfigurationId == 3)
                    {
                        this.SetSprite(this.healLRSprite);
                    }
                    else if (healConfigurationId == 2)
                    {
                        this.SetSprite(this.healLSprite);
                    }
                    else if (healConfigurationId == 1)
                    {
                        this.SetSprite(this.healRSprite);
                    }
                    else
                    {
                        Debug.LogErrorFormat("I don't have an icon for the following heal configuration: L: {0}, R: {1}", canHealLeft, canHealRight);
                    }
                    break;
            }
        }

        private void SetSprite(Sprite sprite)
        {
            this.traitIcon.sprite = sprite;
        }
    }
}
