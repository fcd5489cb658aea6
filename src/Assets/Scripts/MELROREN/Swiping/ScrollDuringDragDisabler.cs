/*
 * Stops a ScrollRect from scrolling while a ViewSwipeHandler is still working out which way a drag
 * goes. It hands the drag back to the ScrollRect only if the resolved direction matches an axis
 * the ScrollRect scrolls on. Subscriptions follow enable and disable, so no handler stays attached
 * while this component is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace  MELROREN.Swiping
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollDuringDragDisabler:UIBehaviour
    {
        [SerializeField]
        private ViewSwipeHandler swipeHandler;
        
        private ScrollRect _scrollRect;
        private Vector2 _dragStart;
    
        protected override void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            // swipeHandler must be assigned in the inspector, or enabling this component throws a
            // NullReferenceException.
            swipeHandler.OnDragDirectionChangedEvent += OnDragDirectionChangedHandler;
            swipeHandler.OnDirectionResolutionStartedEvent += OnDirectionResolutionStartedHandler;
            swipeHandler.OnDirectionResolutionCancelledEvent += OnDirectionResolutionCancelledHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            swipeHandler.OnDragDirectionChangedEvent -= OnDragDirectionChangedHandler;
            swipeHandler.OnDirectionResolutionStartedEvent -= OnDirectionResolutionStartedHandler;
            swipeHandler.OnDirectionResolutionCancelledEvent -= OnDirectionResolutionCancelledHandler;
        }

        public void OnDirectionResolutionStartedHandler()
        {
            // Disabled as soon as resolution starts, so neither axis moves until a matching
            // direction arrives or resolution is cancelled.
            _scrollRect.enabled = false;
        }

        public void OnDirectionResolutionCancelledHandler()
        {
            _scrollRect.enabled = true;
        }
        public void OnDragDirectionChangedHandler(ViewSwipeHandler.DragDirection direction)
        {
            // E.g. a vertical-only ScrollRect is re-enabled on a Vertical drag but stays disabled
            // on a Horizontal one.
            if (_scrollRect.vertical && direction == ViewSwipeHandler.DragDirection.Vertical ||
                _scrollRect.horizontal && direction == ViewSwipeHandler.DragDirection.Horizontal)
            {
                _scrollRect.enabled = true;
            }
        }
    }
}
