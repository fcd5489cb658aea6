using System;
using System.Collections.Generic;
using IXBERO.UI;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// A horizontal pager of the scene's views, one page each in the order given. Show slides the pager to a view:
    /// the view leaving is Hiding, then Hidden; the view coming is Showing, then, after its open transition, Shown.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class NavigationController : UIBehaviourSingleton<NavigationController>
    {
        public event Action<float, float> PagerPositionChangedEvent;

        public event Action<ViewController> ViewShowingEvent;
        public event Action<ViewController> ViewShownEvent;

        private const float PageDuration = 0.3f;

        [SerializeField]
        private List<ViewController> views;

        [SerializeField]
        private ViewController.ViewType initialView;

        [SerializeField]
        private RectTransform pages;

        private CanvasGroup _canvasGroup;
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
            foreach (var view in views)
            {
                view.Initialize();
            }
        }

        protected override void Start()
        {
            base.Start();
            if (TargetView == null)
            {
                Show(initialView);
                _fromPosition = views.IndexOf(TargetView);
                _pageTime = PageDuration;
            }
        }

        public ViewController Show(ViewController.ViewType type)
        {
            var view = views.Find(v => v.Type == type);
            if (view == null || view == TargetView)
            {
                return view;
            }

            if (TargetView != null)
            {
                TargetView.StopTransitions();
                TargetView.SetViewStatus(ViewStatus.Hiding);
            }

            TargetView = view;
            view.SetViewStatus(ViewStatus.Showing);
            ViewShowingEvent.Fire(view);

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
                shown.ShowOpenTransition(animation =>
                {
                    if (shown == TargetView)
                    {
                        shown.SetViewStatus(ViewStatus.Shown);
                        ViewShownEvent.Fire(shown);
                    }
                });
            }
        }

        private void SetPosition(float position)
        {
            float oldPosition = _position;
            _position = position;
            if (pages != null)
            {
                pages.anchoredPosition = new Vector2(-position * ((RectTransform)transform).rect.width, pages.anchoredPosition.y);
            }

            if (oldPosition != position)
            {
                PagerPositionChangedEvent.Fire(oldPosition, position);
            }
        }
    }
}
