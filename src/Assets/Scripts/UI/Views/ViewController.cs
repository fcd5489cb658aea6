using System;
using UnityEngine;
using IXBERO.AlertSystem.Animation;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
    /// <summary>
    /// ViewController for Navigation.
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class ViewController : UIBehaviour
    {
        // Event Handling.
        public delegate void OnShowingEventHandler(ViewController viewController);
        public event OnShowingEventHandler OnShowingEvent;

        public delegate void OnShownEventHandler(ViewController viewController);
        public event OnShownEventHandler OnShownEvent;

        public delegate void OnHidingEventHandler(ViewController viewController);
        public event OnHidingEventHandler OnHidingEvent;

        public delegate void OnHiddenEventHandler(ViewController viewController);
        public event OnHiddenEventHandler OnHiddenEvent;

        [SerializeField]
        private bool isPagerTab;

        [SerializeField]
        private RectTransform view;

        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private UIAnimation openAnimation;

        private ViewStatus _viewStatus;

        /// <summary>
        /// Returns the type of the view.
        /// </summary>
        public abstract ViewType Type { get; }

        /// <summary>
        /// Returns whether this view shows a pager tab.
        /// </summary>
        public bool IsPagerTab { get { return isPagerTab; } }

        /// <summary>
        /// Returns the view whose type is the same as this.
        /// </summary>
        public RectTransform View { get { return view; } }

        /// <summary>
        /// Returns the content in View.
        /// </summary>
        public RectTransform Content { get { return content; } }

        public ViewStatus ViewStatus { get { return _viewStatus; } }

        public bool IsShowingOpenAnimation { get { return openAnimation != null && !openAnimation.IsCompleted; } }

        public virtual void Initialize()
        {

        }

        public void SetViewStatus(ViewStatus viewStatus)
        {
            if (viewStatus == _viewStatus)
            {
                // No change.
            }
            else
            {
                _viewStatus = viewStatus;
                switch (_viewStatus)
                {
                    case ViewStatus.Hidden:
                        OnHidden();
                        break;
                    case ViewStatus.Hiding:
                        OnHiding();
                        break;
                    case ViewStatus.Shown:
                        OnShown();
                        break;
                    case ViewStatus.Showing:
                        OnShowing();
                        break;
                }
            }
        }

        /// <summary>
        /// Shows open transition.
        /// </summary>
        public void ShowOpenTransition(UIAnimation.AnimationEventHandler onCompletionEventHandler)
        {
            ShowAnimation(openAnimation, onCompletionEventHandler);
        }

        /// <summary>
        /// Stops all transitions by disabling the transition animations.
        /// </summary>
        public void StopTransitions()
        {
            if (openAnimation != null) openAnimation.enabled = false;
        }

        /// <summary>
        /// Skips the transition animations to the end.
        /// </summary>
        public void FastForwardTransitionsToEnd()
        {
            if (openAnimation != null) openAnimation.SkipToEnd();
        }

        /// <summary>
        /// Invokes when the view is showing.
        /// </summary>
        protected virtual void OnShowing()
        {
            if (OnShowingEvent != null) OnShowingEvent(this);
        }

        /// <summary>
        /// Invokes when the view is shown.
        /// </summary>
        protected virtual void OnShown()
        {
            if (OnShownEvent != null) OnShownEvent(this);
        }

        /// <summary>
        /// Invokes when the view is hiding.
        /// </summary>
        protected virtual void OnHiding()
        {
            if (OnHidingEvent != null) OnHidingEvent(this);
        }

        /// <summary>
        /// Invokes when the view is hidden.
        /// </summary>
        protected virtual void OnHidden()
        {
            if (OnHiddenEvent != null) OnHiddenEvent(this);
        }

        private void ShowAnimation(UIAnimation animation, UIAnimation.AnimationEventHandler onCompletionEventHandler)
        {
            if (animation != null)
            {
                animation.enabled = true;
                UIAnimation.AnimationEventHandler handler = null;
                handler = (anim) =>
                {
                    if (onCompletionEventHandler != null) onCompletionEventHandler(anim);
                    animation.AnimationCompletedEvent -= handler;
                };

                animation.AnimationCompletedEvent += handler;
            }
            else if (onCompletionEventHandler != null)
            {
                onCompletionEventHandler(null);
            }
        }

        /// <summary>
        /// Types of views.
        /// </summary>
        public enum ViewType
        {
            Campaign,
            CardPack,
            Shop,
            Tournament,
            CardCollection,
            CardInfo,
            CardCompare,
            Social,
            ALDEFEN,
            EnduranceTiers,
            CardUpgrade
        }
    }
}
