using System;
using MELROREN.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace  MELROREN.Swiping
{
    /// <summary>
    /// Resolves whether a drag over the views goes horizontally or vertically: it reports when a drag starts to be resolved,
    /// the direction once the drag has moved far enough, and a drag that ended before that. It passes on each drag and its end.
    /// </summary>
    public class ViewSwipeHandler : UIBehaviour, IDragHandler, IEndDragHandler
    {
        public enum DragDirection
        {
            Horizontal,
            Vertical
        }

        public event Action<DragDirection> OnDragDirectionChangedEvent;
        public event Action OnDirectionResolutionStartedEvent;
        public event Action OnDirectionResolutionCancelledEvent;
        public event Action<PointerEventData> OnDragEvent;
        public event Action OnDragEndedEvent;

        [SerializeField]
        private float resolutionDistance = 10f;

        private bool _isResolving;
        private bool _isResolved;

        public void OnDrag(PointerEventData eventData)
        {
            OnDragEvent.Fire(eventData);
            if (_isResolved)
            {
                return;
            }

            if (!_isResolving)
            {
                _isResolving = true;
                OnDirectionResolutionStartedEvent.Fire();
            }

            Vector2 moved = eventData.position - eventData.pressPosition;
            if (moved.magnitude >= resolutionDistance)
            {
                _isResolved = true;
                _isResolving = false;
                OnDragDirectionChangedEvent.Fire(Mathf.Abs(moved.x) >= Mathf.Abs(moved.y) ? DragDirection.Horizontal : DragDirection.Vertical);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_isResolving)
            {
                OnDirectionResolutionCancelledEvent.Fire();
            }

            _isResolving = false;
            _isResolved = false;
            OnDragEndedEvent.Fire();
        }
    }
}
