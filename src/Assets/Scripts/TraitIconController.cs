/*
 * Shows a card's trait icons. One TraitIconList is created from the prefab under this object on
 * first use. Initialize clears it, asks the card properties for the traits at the given level,
 * picks an icon for each supported trait, optionally reorders them by unlock level and activates
 * them. It then moves configured traits onto special parents with their own sprites.
 * _activeTraitIcons pairs each shown icon with its trait: GetActiveIcon reads it, UpdateTraitIcons
 * drops entries whose traits are gone, and SetSpecialHealSprites can swap the heal entry for two
 * arrows.
 */
using System;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Battle
{
    public class TraitIconController : MonoBehaviour
    {
        [SerializeField] private bool sortIconsOnUnlockLevel;
        /// <summary>
        /// Configured per trait in the inspector. Parents and sprites are matched by index: Heal
        /// uses entries 0 and 1 for its left and right arrows, and other traits use entry 0.
        /// </summary>
        [Serializable]
        private class SpecialIconHandle
        {
            [SerializeField] public CardProperties.Trait trait;
            [SerializeField] public Transform[] traitParent;
            [SerializeField] public Sprite[] traitImage;
        }
        [SerializeField] private List<SpecialIconHandle> specialIconHandles;
        [SerializeField] private TraitIconList traitIconsPrefab;

        [SerializeField] private bool isClickable;
        [SerializeField] private bool showGlowAnimation;
        [SerializeField] private int iconSize;

        private CardProperties _cardProperties;
        private TraitIconList _traitIcons;
        private bool _isOpponent;
        private float _iconSize;

        /// <summary>
        /// Shown icons paired with their traits; a trait can appear twice once the heal icon is
        /// split into arrows.
        /// </summary>
        private readonly List<Tuple<TraitIconPresenter, CardProperties.Trait>> _activeTraitIcons = new List<Tuple<TraitIconPresenter, CardProperties.Trait>>();

        public void InstantiateIcons()
        {
            // Created once and reused, so later Initialize calls only reset the same icon list;
            // SetParent with false keeps the prefab's local layout.
            if(this._traitIcons == null)
            {
                this._traitIcons = Instantiate(this.traitIconsPrefab);
                this._traitIcons.transform.SetParent(transform, false);
                this.DeactivateAllIcons();
            }
        }

        public void Initialize(CardProperties cardProperties, int cardLevel, bool isOpponentCard, float iconSizeOverride = -1f)
        {
            this._cardProperties = cardProperties;
            this._isOpponent = isOpponentCard;
            // -1 means no override: the default argument keeps iconSize, while passing 48 uses 48.
            this._iconSize = iconSizeOverride == -1? iconSize : iconSizeOverride;

            InstantiateIcons();

            List<CardProperties.Trait> activeTraits = cardProperties.GetTraitsAtLevel(cardLevel);

            // Clearing first makes each Initialize rebuild the shown set from scratch rather than
            // add to it.
            this.DeactivateAllIcons();
            this.DetermineActiveIcons(cardLevel, activeTraits, cardProperties);

            if(sortIconsOnUnlockLevel)
            {
                this.SortIcons(cardProperties);
            }
            this.ActivateIcons();

            // Runs after activation because it looks icons up among the active entries.
            SetSpecialIconHandles();
        }

        public void UpdateTraitIcons(List<CardProperties.Trait> activeTraits)
        {
            // The loop removes from the field, so it walks a copy. For example, with Shield and
            // Stun shown and [Stun] passed, Shield plays its use animation and leaves the list
            // while Stun stays.
            List<Tuple<TraitIconPresenter, CardProperties.Trait>> copyOfActiveTraitIcons = new List<Tuple<TraitIconPresenter, CardProperties.Trait>>(this._activeTraitIcons);
            for (int i = 0; i < copyOfActiveTraitIcons.Count; ++i)
            {
                Tuple<TraitIconPresenter, CardProperties.Trait> traitIcon = copyOfActiveTraitIcons[i];
                if(activeTraits.Contains(traitIcon.Value2))
                {
                    continue;
                }
                traitIcon.Value1.PlayUseAnimation();
                _activeTraitIcons.Remove(traitIcon);
            }
        }

        public TraitIconPresenter GetActiveIcon(CardProperties.Trait trait)
        {
             // The first entry for the trait wins; the result is null when the trait has no active
             // icon.
             var icon = this._activeTraitIcons.Find((x) => x.Value2 == trait);
             return icon == null? null : icon.Value1;
        }

        private void DeactivateAllIcons()
        {
            this._activeTraitIcons.Clear();
            this._traitIcons.DeactivateAllIcons();
        }

        private void ActivateIcons()
        {
            for (int i = 0; i < this._activeTraitIcons.Count; ++i)
            {
                var icon = this._activeTraitIcons[i].Value1;
                icon.gameObject.SetActive(true);
                icon.Initialize(isClickable, showGlowAnimation, this._iconSize);
            }
        }

        /// <summary>
        /// Traits outside the switch get no icon. Attack-direction and heal icons depend on which
        /// directions the card has at this level, and each other listed trait maps to one icon.
        /// </summary>
        private void DetermineActiveIcons(int cardLevel, IEnumerable<CardProperties.Trait> activeTraits, CardProperties cardProperties)
        {
            foreach (var trait in activeTraits)
            {
                switch(trait)
                {
                    case CardProperties.Trait.MultipleAttackDirections: this.AddAttackIcon(cardLevel, cardProperties); break;
                    case CardProperties.Trait.Heal: this.AddHealIcon(cardLevel, cardProperties); break;
                    case CardProperties.Trait.StrikeBack:
                    case CardProperties.Trait.Shield:
                    case CardProperties.Trait.Ambush:
                    case CardProperties.Trait.FastAttacker:
                    case CardProperties.Trait.Rampage:
                    case CardProperties.Trait.Revive:
                    case CardProperties.Trait.Energize:
                    case CardProperties.Trait.Drain:
                    case CardProperties.Trait.Stun:
                    case CardProperties.Trait.Poison:
						this.AddActiveIcon(trait);
                        break;
                }
            }
        }

        private void AddActiveIcon(CardProperties.Trait trait)
        {
            var icon = this._traitIcons.GetTraitIcon(trait, this._isOpponent, false);
            this.AddActiveIcon(trait, icon);
        }

        private void AddActiveIcon(CardProperties.Trait trait, TraitIconPresenter icon)
        {
            this._activeTraitIcons.Add(new Tuple<TraitIconPresenter, CardProperties.Trait>(icon, trait));
        }

        private void AddAttackIcon(int cardLevel, CardProperties props)
        {
            // The three direction flags select the attack icon variant that matches the card's
            // directions.
            var left = props.CanAttackDirectionAtLevel(CardProperties.Direction.Left, cardLevel);
            var middle = props.CanAttackDirectionAtLevel(CardProperties.Direction.Middle, cardLevel);
            var right = props.CanAttackDirectionAtLevel(CardProperties.Direction.Right, cardLevel);
            this.AddActiveIcon(CardProperties.Trait.MultipleAttackDirections, this._traitIcons.GetAttackIcon(left, middle, right, false, this._isOpponent));
        }

        private void AddHealIcon(int cardLevel, CardProperties props)
        {
            var left = props.CanHealDirectionAtLevel(CardProperties.Direction.Left, cardLevel);
            var right =  props.CanHealDirectionAtLevel(CardProperties.Direction.Right, cardLevel);
            this.AddActiveIcon(CardProperties.Trait.Heal, this._traitIcons.GetHealIcon(left, right, this._isOpponent));
        }

        private void SortIcons(CardProperties cardProperties)
        {
            // Sorts by ascending unlock level, so a trait unlocked at 1 comes before one unlocked
            // at 3. The backwards loop then makes each icon the first sibling in turn, so list
            // order becomes sibling order.
            _activeTraitIcons.Sort((Tuple<TraitIconPresenter, CardProperties.Trait> lhs, Tuple<TraitIconPresenter, CardProperties.Trait> rhs) => {
                return cardProperties.GetUnlockLevel(lhs.Value2) - cardProperties.GetUnlockLevel(rhs.Value2);
            });
            for(int i = this._activeTraitIcons.Count - 1; i >= 0; --i)
            {
                var iconRect = this._activeTraitIcons[i].Value1.GetComponent<RectTransform>();
                iconRect.SetAsFirstSibling();
            }
        }

        private void SetSpecialIconHandles()
        {
            // Walks all of the card's traits, not only those active at this level; traits without
            // an active icon are skipped.
            for (int i = 0; i < _cardProperties.Traits.Count; i++)
            {
                var cardTrait = _cardProperties.Traits[i];
                var specialHandleTrait = specialIconHandles.Find(t => t.trait == cardTrait);
                if(specialHandleTrait != null)
                {
                    var traitToSet = GetActiveIcon(specialHandleTrait.trait);
                    if(traitToSet == null)
                    {
                        continue;
                    }
                    // A misconfigured handle logs an error and ends the whole pass, so later
                    // traits get no special placement.
                    if(specialHandleTrait.traitParent.Length <= 0 || specialHandleTrait.traitImage.Length <= 0)
                    {
                        Debug.LogErrorFormat("A special icon handle has been defined, but no handles have been set for trait '{0}'!", cardTrait);
                        return;
                    }
                    if(specialHandleTrait.traitParent.Length != specialHandleTrait.traitImage.Length)
                    {
                        Debug.LogErrorFormat("A special icon handle has been defined, but the parents and images count don't match for trait '{0}'!", cardTrait);
                        return;
                    }
                    if (specialHandleTrait.trait == CardProperties.Trait.Heal)
                    {
                        SetSpecialHealSprites(traitToSet as HealIconPresenter, specialHandleTrait.traitParent, specialHandleTrait.traitImage);
                    }
                    else
                    {
                        SetSpecialSprite(traitToSet, specialHandleTrait.traitParent[0], specialHandleTrait.traitImage[0]);
                    }
                }
            }
        }

        private void SetSpecialSprite(TraitIconPresenter traitToSet, Transform parent, Sprite sprite)
        {
            traitToSet.transform.SetParent(parent, false);
            traitToSet.SetImage(sprite);
        }

        /// <summary>
        /// The left-only and right-only heal icons are taken from the list and moved to their
        /// special parents with the first and second sprites. When the card heals both ways, the
        /// combined icon's entry is replaced by the two arrows and the combined icon is hidden.
        /// </summary>
        private void SetSpecialHealSprites(HealIconPresenter traitToSet, Transform[] parents, Sprite[] sprites)
        {
            var leftArrow = _traitIcons.GetHealIcon(true, false, false);
            SetSpecialSprite(leftArrow, parents[0], sprites[0]);
            var rightArrow = _traitIcons.GetHealIcon(false, true, false);
            SetSpecialSprite(rightArrow, parents[1], sprites[1]);
            
            if(traitToSet.Left && traitToSet.Right)
            {
                // Both new entries carry Heal, so UpdateTraitIcons animates and removes both once
                // Heal is gone. GetActiveIcon(Heal) then returns the left arrow as the first
                // match.
                _activeTraitIcons.Remove(_activeTraitIcons.Find(x => x.Value2 == CardProperties.Trait.Heal));
                _activeTraitIcons.Add(new Tuple<TraitIconPresenter, CardProperties.Trait>(leftArrow, CardProperties.Trait.Heal));
                _activeTraitIcons.Add(new Tuple<TraitIconPresenter, CardProperties.Trait>(rightArrow, CardProperties.Trait.Heal));

                traitToSet.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(true);
                rightArrow.gameObject.SetActive(true);
            }
        }
    }
}
