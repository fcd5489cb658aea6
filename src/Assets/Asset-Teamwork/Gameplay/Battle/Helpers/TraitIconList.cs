/*
 * Looks up trait icon presenters in a serialized list, matching by trait and, for heal and attack
 * icons, by direction flags. Each lookup passes its match through GetCorrectPresenter, which can
 * swap in the mirrored counterpart and turn the icon upside down. DeactivateAllIcons hides every
 * listed presenter.
 */
using System.Collections.Generic;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Battle
{
    public class TraitIconList : MonoBehaviour
    {
        [SerializeField]
        private List<TraitIconPresenter> traitPresenters;
        
        public TraitIconPresenter GetTraitIcon(CardProperties.Trait trait, bool mirrored, bool aimDown = default)
        {
            // Takes the first presenter with this trait, or null if none matches.
            var presenter = traitPresenters.Find(x =>
                x.Trait == trait);

            return GetCorrectPresenter(presenter, mirrored, aimDown);
        }
        
        public TraitIconPresenter GetHealIcon(bool left, bool right, bool mirrored, bool aimDown = default)
        {
            // The cast runs only after the trait check succeeds, so every Heal presenter in the
            // list must be a HealIconPresenter.
            var presenter = traitPresenters.Find(x =>
                x.Trait == CardProperties.Trait.Heal &&
                ((HealIconPresenter)x).Left == left &&
                ((HealIconPresenter)x).Right == right);

            return GetCorrectPresenter(presenter, mirrored, aimDown);
        }
        
        public TraitIconPresenter GetAttackIcon(bool left, bool middle, bool right, bool mirrored = default, bool aimDown = default)
        {
            var presenter = traitPresenters.Find(x =>
                x.Trait == CardProperties.Trait.MultipleAttackDirections &&
                ((AttackIconPresenter)x).Left == left &&
                ((AttackIconPresenter)x).Middle == middle &&
                ((AttackIconPresenter)x).Right == right);

            // Mirroring is fixed to false here, so the mirrored argument has no effect on attack
            // icons.
            return GetCorrectPresenter(presenter, false, aimDown);
        }

        public void DeactivateAllIcons()
        {
            for (int i = 0, count = traitPresenters.Count; i < count; i++)
            {
                traitPresenters[i].gameObject.SetActive(false);
            }
        }
        
        private TraitIconPresenter GetCorrectPresenter(TraitIconPresenter presenter, bool mirrored, bool aimDown)
        {
            var activePresenter = mirrored ? presenter.GetMirroredPresenter() : presenter;
            
            if (aimDown)
            {
                // A 180 degree turn about the z axis makes the icon point down.
                activePresenter.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            }

            return activePresenter;
        }
    }
}
