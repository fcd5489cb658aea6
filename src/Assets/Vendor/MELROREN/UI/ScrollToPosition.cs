/*
 * Animates the ScrollRect on the same object toward a normalized position that brings a given
 * child rect into view, either just inside the nearest viewport edge or centred. The ScrollTo and
 * ScrollToCenter overloads turn a RectTransform into a world rect, turn that into a normalized
 * target with GetTarget or GetCenterTarget, and pass it to ScrollTo(Vector2). ScrollTo(Vector2)
 * clamps the target, stops any running animation and starts the ScrollAnimation coroutine. That
 * coroutine is kept in _scrollRoutine so it can be stopped later, and it raises the finished or
 * the cancelled event depending on how it ends. Awake must run before any other call, since every
 * method reads the cached ScrollRect.
 */
using System;
using System.Collections;
using MELROREN.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace MELROREN.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollToPosition : MonoBehaviour
    {
        /// <summary>
        /// Maps the elapsed fraction of the duration to the fraction of the distance covered. The
        /// default linear curve gives constant speed.
        /// </summary>
        [SerializeField]
        private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        private float scrollDuration = 1;

        /// <summary>
        /// When true, the animation stops itself if it finds the ScrollRect position changed
        /// between frames by anything other than itself.
        /// </summary>
        [SerializeField]
        private bool cancelOnUserScroll = true;

        /// <summary>
        /// The running animation, or null. CancelScrollRoutine stops it and raises the cancelled
        /// event only while this is set.
        /// </summary>
        private IEnumerator _scrollRoutine;

        private ScrollRect _scrollRect;

        public event Action ScrollAnimationFinishedEvent;
        private void FireScrollAnimationFinishedEvent()
        {
            if (ScrollAnimationFinishedEvent != null)
            {
                ScrollAnimationFinishedEvent();
            }
        }

        public event Action ScrollAnimationCancelledEvent;
        private void FireScrollAnimationCancelledEvent()
        {
            if (ScrollAnimationCancelledEvent != null)
            {
                ScrollAnimationCancelledEvent();
            }
        }

        public float Duration
        {
            get
            {
                return this.scrollDuration;
            }
            set
            {
                this.scrollDuration = value;
            }
        }

        public bool CancelOnUserScroll
        {
            get
            {
                return this.cancelOnUserScroll;
            }
            set
            {
                this.cancelOnUserScroll = value;
            }
        }

        protected void Awake()
        {
            this._scrollRect = this.GetComponent<ScrollRect>();
        }

        public void ScrollTo(RectTransform childTransform)
        {
            this.ScrollToRect(childTransform.GetWorldRect());
        }

        public void ScrollToRect(Rect childWorldRect)
        {
            this.ScrollTo(this.GetTarget(childWorldRect));
        }

        public void ScrollToCenter(RectTransform childTransform)
        {
            this.ScrollToCenterRect(childTransform.GetWorldRect());
        }

        public void ScrollToCenterRect(Rect childWorldRect)
        {
            this.ScrollTo(this.GetCenterTarget(childWorldRect));
        }

        public Vector2 GetTarget(RectTransform childTransform)
        {
            return this.GetTarget(childTransform.GetWorldRect());
        }

        /// <summary>
        /// Moves the view just far enough for the child to touch the nearest viewport edge, and
        /// leaves an axis unchanged where the child is already inside. The pixel overshoot is
        /// divided by the scrollable surplus (content size minus viewport size). For example,
        /// content height 1000, viewport 400 and a child top 60 above the viewport top give 60 /
        /// 600 = +0.1. Axes that cannot scroll stay 0 here and are replaced later in Clamp.
        /// </summary>
        public Vector2 GetTarget(Rect childWorldRect)
        {
            var content = this._scrollRect.content.GetWorldRect();
            var view = this._scrollRect.viewport.GetWorldRect();

            var surplusHeight = content.height - view.height;
            var surplusWidth = content.width - view.width;

            var result = new Vector2();

            if (this._scrollRect.horizontal)
            {
                float xDistance;

                // The far edge is tested first, so a child wider than the viewport lines up by its
                // right edge.
                if (childWorldRect.xMax > view.xMax)
                {
                    xDistance = childWorldRect.xMax - view.xMax;
                }
                else if (childWorldRect.xMin < view.xMin)
                {
                    xDistance = childWorldRect.xMin - view.xMin;
                }
                else
                {
                    xDistance = 0;
                }

                result.x = this._scrollRect.horizontalNormalizedPosition + xDistance / surplusWidth;
            }

            if (this._scrollRect.vertical)
            {
                float yDistance;

                if (childWorldRect.yMax > view.yMax)
                {
                    yDistance = childWorldRect.yMax - view.yMax;
                }
                else if (childWorldRect.yMin < view.yMin)
                {
                    yDistance = childWorldRect.yMin - view.yMin;
                }
                else
                {
                    yDistance = 0;
                }

                result.y = this._scrollRect.verticalNormalizedPosition + yDistance / surplusHeight;
            }

            return result;
        }

        public Vector2 GetCenterTarget(RectTransform childTransform)
        {
            return this.GetCenterTarget(childTransform.GetWorldRect());
        }

        /// <summary>
        /// Like GetTarget, but it uses the offset from the viewport's position to the child's
        /// centre, so it aims the centre there instead of at an edge.
        /// </summary>
        public Vector2 GetCenterTarget(Rect childWorldRect)
        {
            var content = this._scrollRect.content.GetWorldRect();
            var view = this._scrollRect.viewport.GetWorldRect();

            var surplusHeight = content.height - view.height;
            var surplusWidth = content.width - view.width;

            var displacement = (Vector3)childWorldRect.center - this._scrollRect.viewport.position;

            var result = new Vector2();

            if (this._scrollRect.horizontal)
            {
                result.x = this._scrollRect.horizontalNormalizedPosition + displacement.x / surplusWidth;
            }

            if (this._scrollRect.vertical)
            {
                result.y = this._scrollRect.verticalNormalizedPosition + displacement.y / surplusHeight;
            }

            return result;
        }

        /// <summary>
        /// Limits both axes to 0..1, then puts the current position back on any axis that cannot
        /// scroll, so the animation never moves those axes.
        /// </summary>
        public Vector2 Clamp(Vector2 target)
        {
            if (target.x < 0f || target.x > 1f || target.y < 0f || target.y > 1f)
            {
                target = new Vector2(Mathf.Clamp01(target.x), Mathf.Clamp01(target.y));
            }

            target = this.RemoveNonScrollableDimensions(target, this._scrollRect.normalizedPosition);

            return target;
        }

        /// <summary>
        /// A negative duration, including the default, means the Duration property is used.
        /// Cancelling first raises the cancelled event for an animation that is still running.
        /// </summary>
        public void ScrollTo(Vector2 target, float durationSeconds = -1)
        {
            target = this.Clamp(target);

            this.CancelScrollRoutine();

            if (durationSeconds < 0)
            {
                durationSeconds = this.scrollDuration;
            }

            this.StartCoroutine(this._scrollRoutine = this.ScrollAnimation(target, durationSeconds));
        }

        /// <summary>
        /// Jumps straight to normalized (0, 0), with no animation and no event.
        /// </summary>
        public void ResetScroll()
        {
            this._scrollRect.normalizedPosition = Vector2.zero;
        }

        /// <summary>
        /// Each frame it moves from the start toward the target along the curve. When time runs out
        /// it snaps to the exact target, clears _scrollRoutine and raises the finished event. With
        /// a zero duration the loop never runs and the target is set at once.
        /// </summary>
        private IEnumerator ScrollAnimation(Vector2 target, float scrollDuration)
        {
            var start = this._scrollRect.normalizedPosition;
            var end = target;

            var startTime = Time.time;
            var endTime = startTime + scrollDuration;

            var scrollDistance = end - start;

            Func<float> calculateTimeProgress = () => (Time.time - startTime) / scrollDuration;

            var lastPosition = start;

            while (Time.time < endTime)
            {
                var timeProgress = calculateTimeProgress();
                var scrollProgress = this.curve.Evaluate(timeProgress);

                if (cancelOnUserScroll)
                {
                    // Compares the position written last frame with the current one on scrollable
                    // axes only. Any difference larger than 0.0001 means something else moved the
                    // view.
                    var disposition = this.RemoveNonScrollableDimensions(lastPosition - this._scrollRect.normalizedPosition, Vector2.zero);

                    if (disposition.magnitude > 0.0001f)
                    {
                        this.CancelScrollRoutine();
                        yield break;
                    }
                }

                var newPosition = start + scrollProgress * scrollDistance;
                this._scrollRect.normalizedPosition = newPosition;

                lastPosition = newPosition;
                
                yield return null;
            }

            this._scrollRect.normalizedPosition = end;
            this._scrollRoutine = null;

            this.FireScrollAnimationFinishedEvent();
        }

        public void CancelScrollRoutine()
        {
            if (this._scrollRoutine != null)
            {
                this.StopCoroutine(this._scrollRoutine);
                this._scrollRoutine = null;

                this.FireScrollAnimationCancelledEvent();
            }
        }

        /// <summary>
        /// Clamp passes the current position here, so fixed axes keep their value. The animation
        /// passes zero, so fixed axes never count as movement.
        /// </summary>
        private Vector2 RemoveNonScrollableDimensions(Vector2 position, Vector2 defaultValue)
        {
            if (!this._scrollRect.horizontal)
            {
                position.x = defaultValue.x;
            }

            if (!this._scrollRect.vertical)
            {
                position.y = defaultValue.y;
            }

            return position;
        }
    }
}
