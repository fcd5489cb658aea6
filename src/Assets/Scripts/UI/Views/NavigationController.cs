/*
 * Keeps the pager's place as a float page index, where 2.5 is halfway between the third and fourth
 * views. Show sets the target and starts a timed slide, which Update plays from the position at
 * that moment; when the slide ends, Update hides every other view and opens the target. While a
 * horizontal drag lasts, the handlers move the position directly and cancel any slide, then hand
 * over to Show on release. _pageTime and _swipeStart are -1 when no slide or no horizontal drag
 * runs.
 */
using System;
using System.Collections.Generic;
using IXBERO.UI;
using MELROREN.Audio;
using MELROREN.SceneLoading;
using MELROREN.Swiping;
using MELROREN.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
    /// <summary>
    /// A horizontal pager of the scene's views, one page each in the order given. Show slides the pager to a view:
    /// the view leaving is Hiding, then Hidden; the view coming is Showing, then, after its open transition, Shown.
    /// The scene opens on the view its end-of-battle scene data asks for, or else on the initial view.
    /// A horizontal drag moves the pager with the finger; when it ends, the page nearest to where it stopped is shown.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(ViewSwipeHandler))]
    public class NavigationController : UIBehaviourSingleton<NavigationController>
    {
        /// <summary>
        /// Sends the old and the new position, in page units, whenever the position changes.
        /// </summary>
        public event Action<float, float> PagerPositionChangedEvent;

        public event Action<ViewController> ViewShowingEvent;
        public event Action<ViewController> ViewShownEvent;

        /// <summary>
        /// Length of a slide in seconds, whatever the distance in pages.
        /// </summary>
        private const float PageDuration = 0.3f;

        [SerializeField]
        private List<ViewController> views;

        [SerializeField]
        private ViewController.ViewType initialView;

        [SerializeField]
        private RectTransform pages;

        private CanvasGroup _canvasGroup;
        private ViewSwipeHandler _swipeHandler;
        private float _swipeStart = -1f;
        private float _position;
        private float _fromPosition;
        private float _pageTime = -1f;

        /// <summary>
        /// Returns the view the pager is sliding to or shows.
        /// </summary>
        public ViewController TargetView { get; private set; }

        /// <summary>
        /// Returns the view that takes up most of the screen.
        /// </summary>
        public ViewController MostVisibleView { get { return views[Mathf.RoundToInt(_position)]; } }

        protected override void Awake()
        {
            base.Awake();
            _canvasGroup = GetComponent<CanvasGroup>();
            _swipeHandler = GetComponent<ViewSwipeHandler>();
            foreach (var view in views)
            {
                view.Initialize();
            }
        }

        protected override void Start()
        {
            base.Start();
            // Skipped when a Show call made before Start has already picked a view.
            if (TargetView == null)
            {
                var sceneData = Loader.CurrentSceneData as EndOfBattleSceneData;
                Show(sceneData != null ? sceneData.TargetView : initialView);
                // Starting as if the slide were already over makes the first Update jump straight
                // to the page and open it, with no slide from the first page.
                _fromPosition = views.IndexOf(TargetView);
                _pageTime = PageDuration;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _swipeHandler.OnDragDirectionChangedEvent += OnDragDirectionChangedHandler;
            _swipeHandler.OnDragEvent += OnDragHandler;
            _swipeHandler.OnDragEndedEvent += OnDragEndedHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _swipeHandler.OnDragDirectionChangedEvent -= OnDragDirectionChangedHandler;
            _swipeHandler.OnDragEvent -= OnDragHandler;
            _swipeHandler.OnDragEndedEvent -= OnDragEndedHandler;
        }

        public ViewController Show(ViewController.ViewType type)
        {
            var view = views.Find(v => v.Type == type);
            // Asking for the view already targeted changes nothing, and an unknown type returns
            // null.
            if (view == null || view == TargetView)
            {
                return view;
            }

            if (TargetView != null)
            {
                TargetView.StopTransitions();
                // The leaving view is set Hidden only by Update, when the slide ends.
                TargetView.SetViewStatus(ViewStatus.Hiding);
            }

            TargetView = view;
            view.SetViewStatus(ViewStatus.Showing);
            ViewShowingEvent.Fire(view);

            // Starting from the current, possibly fractional, position lets a new slide take over
            // from an unfinished slide or a drag without a jump.
            _fromPosition = _position;
            _pageTime = 0f;
            return view;
        }

        public T GetViewOfType<T>() where T : ViewController
        {
            return views.Find(v => v is T) as T;
        }

        public void SetInteractable(bool interactable)
        {
            _canvasGroup.interactable = interactable;
        }

        protected void Update()
        {
            if (_pageTime < 0f)
            {
                return;
            }

            // Clamping to PageDuration makes the last step land exactly on the target. For
            // example, sliding from 0 to index 2, after 0.15 s the lerp gives position 1.
            _pageTime = Mathf.Min(_pageTime + Time.deltaTime, PageDuration);
            SetPosition(Mathf.Lerp(_fromPosition, views.IndexOf(TargetView), _pageTime / PageDuration));

            if (_pageTime >= PageDuration)
            {
                _pageTime = -1f;
                foreach (var view in views)
                {
                    if (view != TargetView && view.ViewStatus != ViewStatus.Hidden)
                    {
                        view.SetViewStatus(ViewStatus.Hidden);
                    }
                }

                var shown = TargetView;
                // A slide back to a view that is already Shown, as after a drag released near its
                // own page, does not open it again.
                if (shown.ViewStatus == ViewStatus.Shown)
                {
                    return;
                }

                shown.ShowOpenTransition(animation =>
                {
                    // If another Show ran during the open transition, the newer target is left
                    // alone.
                    if (shown == TargetView)
                    {
                        shown.SetViewStatus(ViewStatus.Shown);
                        ViewShownEvent.Fire(shown);
                    }
                });
            }
        }

        private void OnDragDirectionChangedHandler(ViewSwipeHandler.DragDirection direction)
        {
            // Any other direction sets -1, so OnDragHandler leaves the pager alone.
            _swipeStart = direction == ViewSwipeHandler.DragDirection.Horizontal ? _position : -1f;
        }

        private void OnDragHandler(PointerEventData eventData)
        {
            if (_swipeStart >= 0f)
            {
                _pageTime = -1f;
                // The drag is measured in page widths. Moving the finger left by half the width
                // gives -0.5, so the position becomes start + 0.5, clamped between the first and
                // last pages.
                float moved = (eventData.position.x - eventData.pressPosition.x) / ((RectTransform)transform).rect.width;
                SetPosition(Mathf.Clamp(_swipeStart - moved, 0f, views.Count - 1));
            }
        }

        private void OnDragEndedHandler()
        {
            if (_swipeStart >= 0f)
            {
                _swipeStart = -1f;
                AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ViewSwipe);
                // Show rounds to the nearest page, for example 1.4 to 1. If that page is already
                // the target, Show returns early, so the next two lines restart the slide from
                // where the finger stopped in either case.
                Show(MostVisibleView.Type);
                _fromPosition = _position;
                _pageTime = 0f;
            }
        }

        private void SetPosition(float position)
        {
            float oldPosition = _position;
            _position = position;
            if (pages != null)
            {
                // Page i sits i widths to the right, so shifting by -position widths brings it
                // into view.
                pages.anchoredPosition = new Vector2(-position * ((RectTransform)transform).rect.width, pages.anchoredPosition.y);
            }

            if (oldPosition != position)
            {
                PagerPositionChangedEvent.Fire(oldPosition, position);
            }
        }
    }
}
