/*
 * Shows one tab button whose IsActive flag is mirrored in its visuals. The target image and the
 * button's highlighted sprite switch between the active and inactive sprites, and the matching
 * tween plays while the opposite one stops. Toggle flips the flag, updates the visuals and then
 * raises ActiveStateChangedEvent with the new state. OnEnable resyncs without animation, so a
 * button that was toggled while disabled shows the right sprite once it is enabled again.
 */
using System;

using MELROREN.Utilities;
using MELROREN.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI.TabSystem
{
    public class TabButtonView : MonoBehaviour
    {
        public event Action<bool> ActiveStateChangedEvent;

        [SerializeField]
        Sprite activeSprite;

        [SerializeField]
        Sprite inactiveSprite;

        [SerializeField]
        Button _button;

        [SerializeField]
        Image _target;

        [SerializeField]
        Tweener activateAnimation;

        [SerializeField]
        Tweener deactivateAnimation;

        /// <summary>
        /// Starts false and only Toggle changes it, so callers reach a wanted state by toggling
        /// only when it differs.
        /// </summary>
        public bool IsActive { get; private set; }

        public bool interactable
        {
            get
            {
                return this._button.interactable;
            }
            set
            {
                this._button.interactable = value;
            }
        }

        public Sprite ActiveSprite
        {
            get
            {
                return activeSprite;
            }
        }

        public Sprite InactiveSprite
        {
            get
            {
                return inactiveSprite;
            }
        }

        public Sprite CurrentSprite
        {
            get
            {
                return IsActive ? activeSprite : inactiveSprite;
            }
        }

        void OnEnable()
        {
            SynchronizeUi( animate: false );
        }

        public void Toggle(bool animate = true)
        {
            IsActive = !IsActive;
            SynchronizeUi(animate);
            EventTools.Fire< bool >(ActiveStateChangedEvent, IsActive);
        }

        void SynchronizeUi(bool animate)
        {
            bool instantly = !animate;

            if (IsActive)
            {
                SetSprite(activeSprite);
                Animate(activateAnimation, deactivateAnimation, instantly);
            }
            else
            {
                SetSprite(inactiveSprite);
                Animate(deactivateAnimation, activateAnimation, instantly);
            }
        }

        void SetSprite(Sprite sprite)
        {
            _target.sprite = sprite;
            // SpriteState is a struct, so it is copied, edited and assigned back; editing the
            // property's value in place would not change the button.
            SpriteState state = _button.spriteState;
            state.highlightedSprite = sprite;
            _button.spriteState = state;
        }

        /// <summary>
        /// Either tween may be unassigned. Without animation, the tween to start is stopped and
        /// reset instead of played.
        /// </summary>
        void Animate(Tweener animationToStart, Tweener animationToStop, bool instantly)
        {
            if (animationToStop != null)
            {
                animationToStop.StopIfNeeded();
            }

            if (animationToStart != null)
            {
                if (instantly)
                {
                    animationToStart.StopAndReset(true);
                }
                else
                {
                    animationToStart.Play(false, 1f);
                }
            }
        }
    }
}
