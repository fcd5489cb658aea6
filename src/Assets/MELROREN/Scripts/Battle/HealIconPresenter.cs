/*
 * A trait icon that also holds two inspector flags marking whether a heal reaches left, right or
 * both.
 */
namespace MELROREN.Battle
{
    using UnityEngine;

    public class HealIconPresenter : TraitIconPresenter
    {
        [SerializeField]
        private bool left;

        [SerializeField]
        private bool right;

        public bool Left
        {
            get { return left; }
        }

        public bool Right
        {
            get { return right; }
        }
    }
}
