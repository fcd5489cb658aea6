/*
 * Observes a Toggle and treats its on state as the interactable value. A null toggle counts as
 * interactable.
 */
using System;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class InteractableToggleObservable : InteractableObservable
    {
        private Toggle _toggle;

        protected override Selectable Target
        {
            set
            {
                base.Target = value;
                _toggle = value as Toggle;
                EnsureTargetIsToggle();
            }
        }

        public Toggle Toggle
        {
            get { return _toggle; }
            set { Target = value; }
        }

        private void Awake()
        {
            _toggle = Target as Toggle;
            EnsureTargetIsToggle();
        }

        private void EnsureTargetIsToggle()
        {
            // Throws whenever the target is not a Toggle. A non-Toggle Selectable fails the cast,
            // which leaves the cached toggle null and therefore unequal to the target.
            if (Target != _toggle)
            {
                throw new ArgumentException($"The target of a {nameof(InteractableToggleObservable)} " +
                                            $"must be a {nameof(Toggle)}");
            }
        }

        public override bool IsCurrentlyInteractable => _toggle == null || _toggle.isOn;
    }
}
