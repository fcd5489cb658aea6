/*
 * Icon presenter that exposes three inspector-set flags, for the left, middle and right attack
 * directions, as read-only properties.
 */
using UnityEngine;

namespace MELROREN.Battle
{
    public class AttackIconPresenter : TraitIconPresenter
    {
        public bool Left { get { return left;} }
        public bool Middle { get { return middle;} }
        public bool Right { get { return right;} }

        [SerializeField]
        private bool left;

        [SerializeField]
        private bool middle;

        [SerializeField]
        private bool right;
    }
}
