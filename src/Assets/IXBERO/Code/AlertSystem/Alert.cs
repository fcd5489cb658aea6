/*
 * Runs a UI alert window whose show and hide transitions are driven by UIAnimation components
 * found under animationsObject. Initialize has to be called by the controller first: it points the
 * canvas at the controller's camera, sets the status to Hidden, and sorts animations keyed
 * "Alert.Show…" or "Alert.Hide…" into two read-only lists. PerformShowAnimations moves the status
 * Showing→Shown and PerformHideAnimations moves it Hiding→Hidden. Each finishes when its longest
 * animation reports completion, or at once if there is none, and then runs the caller's callbacks
 * and the matching event.
 */
using IXBERO.AlertSystem.Animation;
using System;
using System.Collections.Generic;
using MELROREN.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXBERO.AlertSystem
{
    [DisallowMultipleComponent]
    public class Alert : UIBehaviour
    {
        [SerializeField, Header("Alert")]
        private Canvas canvas;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private RectTransform windowRect;

        // object containing the animations that are applied when showing/hiding the alert.
        [SerializeField]
        private GameObject animationsObject;

        public delegate void HiddenEventHandler(Alert alert);

        public delegate void ShownEventHandler(Alert alert);

        /// <summary>
        /// Guards the show and hide methods against running twice; it starts as Hidden in
        /// Initialize and changes only through UpdateStatus.
        /// </summary>
        private AlertStatus _status;
        private AlertController _alertController;

        private IList<UIAnimation> _showAnimations;
        private IList<UIAnimation> _hideAnimations;

        public event HiddenEventHandler HiddenEvent;
        public event ShownEventHandler ShownEvent;

        public void FireHiddenEvent()
        {
            if (HiddenEvent != null)
            {
                HiddenEvent(this);
            }
        }

        public void FireShownEvent()
        {
            if (ShownEvent != null)
            {
                ShownEvent(this);
            }
        }

        /// <summary>
        /// Must run before Hide or the Perform methods: until then _alertController is unset and
        /// the animation lists are null.
        /// </summary>
        public void Initialize(AlertController alertController)
        {
            this._alertController = alertController;

            canvas.worldCamera = _alertController.AlertCamera;
            _status = AlertStatus.Hidden;

            List<UIAnimation> showAnimations = new List<UIAnimation>();
            List<UIAnimation> hideAnimations = new List<UIAnimation>();

            UIAnimation[] animations = UIAnimation.GetAllAnimations(animationsObject, "Alert.*");
            foreach (UIAnimation anim in animations)
            {
                // Drops the six-character "Alert." prefix, so "Alert.Show.Left" becomes
                // "Show.Left" and, after the cut below, "Show".
                string keySuffix = anim.Key.Substring(6);

                // we cut off any following point to allow arbitrary suffices for the keys (Show.1, Show.Left, etc...)
                int i = keySuffix.IndexOf('.');
                if (i >= 0)
                {
                    keySuffix = keySuffix.Substring(0, i);
                }

                if (keySuffix.Equals("Show"))
                {
                    showAnimations.Add(anim);
                }
                else if (keySuffix.Equals("Hide"))
                {
                    hideAnimations.Add(anim);
                }
                else
                {
                    Debug.LogWarning("Unknown alert animation key: " + anim.Key + " (expected either Alert.Show, Alert.Hide or Alert.ShowHide)");
                }
            }

            // Read-only wrappers keep callers of ShowAnimations and HideAnimations from changing
            // the lists that Perform methods scan.
            _showAnimations = showAnimations.AsReadOnly();
            _hideAnimations = hideAnimations.AsReadOnly();
        }

        public Canvas Canvas
        {
            get
            {
                return canvas;
            }
        }

        public CanvasGroup CanvasGroup
        {
            get
            {
                return canvasGroup;
            }
        }

        public AlertStatus Status
        {
            get
            {
                return _status;
            }
        }

        public IList<UIAnimation> ShowAnimations
        {
            get { return _showAnimations; }
        }

        public IList<UIAnimation> HideAnimations
        {
            get { return _hideAnimations; }
        }

        /// <summary>
        /// Always reports true and ignores assignments; being virtual, subclasses can supply a real
        /// value.
        /// </summary>
        public virtual bool Cancellable
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// Only the transitional states Showing and Hiding play a sound; Shown and Hidden are set
        /// silently.
        /// </summary>
        public void UpdateStatus(AlertStatus status)
        {
            _status = status;

            if (_status == AlertStatus.Showing)
            {
                AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ScreenOpens, 0f);
            }
            else if (_status == AlertStatus.Hiding)
            {
                AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ScreenCloses, 0f);
            }
        }

        /// <summary>
        /// Hides this alert.
        /// </summary>
        public void Hide()
        {
            _alertController.Hide(this);
        }

        /// <summary>
        /// Register an event handler that is invoked when the alert has finished playing its hide animation(s).
        /// </summary>
        public void AddOnHiddenEvent(HiddenEventHandler handler)
        {
            // Declared as null first so the lambda can refer to itself and unsubscribe before
            // calling the handler, which makes each registration fire at most once.
            HiddenEventHandler onHidden = null;
            onHidden = alert =>
            {
                HiddenEvent -= onHidden;
                handler(alert);
            };
            HiddenEvent += onHidden;
        }

        public void PerformShowAnimations(Action<Alert> onShowingCallback = null, Action<Alert> onShownCallback = null)
        {
            // Returns without doing anything if the alert is already showing or shown, so no
            // second completion handler or callback gets attached.
            if (Status == AlertStatus.Showing || Status == AlertStatus.Shown)
            {
                return;
            }

            UpdateStatus(AlertStatus.Showing);

            // activate the alert gameobject so that the animations can be run
            gameObject.SetActive(true);

            if (canvasGroup != null)
            {
                canvasGroup.interactable = true;
            }

            // calling the callback after setting this.gameObject to active allows for the callback to reference children
            // elements of the alert when preforming actions.
            if (onShowingCallback != null)
            {
                // Runs while the status is already Showing, before any animation is reset.
                onShowingCallback(this);
            }

            // calculate the longest animation
            UIAnimation longestAnimation = null;
            // Only the show animation with the greatest Duration is enabled, reset and watched;
            // the comparison is strict, so ties keep the first found, e.g. durations 0.3, 0.5, 0.5
            // pick the first 0.5.
            foreach (UIAnimation ua in ShowAnimations)
            {
                if (longestAnimation == null || ua.Duration > longestAnimation.Duration)
                {
                    longestAnimation = ua;
                }
            }

            // if there are any animations to be played, play them
            if (longestAnimation != null)
            {
                longestAnimation.enabled = true;
                longestAnimation.ResetToBegin();

                UIAnimation.AnimationEventHandler onCompletionHandler = null;
                // The handler removes itself on the first completion, so a later replay of the
                // same animation does not complete this show again.
                onCompletionHandler = x =>
                {
                    x.AnimationCompletedEvent -= onCompletionHandler;
                    UpdateStatus(AlertStatus.Shown);
                    if (onShownCallback != null)
                    {
                        onShownCallback(this);
                    }

                    // Raised after onShownCallback, so per-call callbacks run before event
                    // subscribers.
                    FireShownEvent();
                };

                longestAnimation.AnimationCompletedEvent += onCompletionHandler;
            }
            else
            {
                // otherwise, immediately complete and do not disrupt the flow with a animation completion event hook
                UpdateStatus(AlertStatus.Shown);
                if (onShownCallback != null)
                {
                    onShownCallback(this);
                }

                FireShownEvent();
            }
        }

        public void PerformHideAnimations(Action<Alert> onHiddenCallback = null)
        {
            // Returns without doing anything if the alert is already hiding or hidden, so a second
            // hide request during the animation is ignored.
            if (Status == AlertStatus.Hiding || Status == AlertStatus.Hidden)
            {
                return;
            }

            UpdateStatus(AlertStatus.Hiding);

            if (canvasGroup != null)
            {
                // Input is blocked as soon as hiding starts, even though the window stays visible
                // until the animation ends.
                canvasGroup.interactable = false;
            }

            // calculate the longest animation
            UIAnimation longestAnimation = null;
            foreach (UIAnimation ua in HideAnimations)
            {
                // Same selection as for showing: the longest hide animation decides when hiding is
                // complete, with ties going to the first found.
                if (longestAnimation == null || ua.Duration > longestAnimation.Duration)
                {
                    longestAnimation = ua;
                }
            }

            // if there are any animations to be played, play them
            if (longestAnimation != null)
            {
                longestAnimation.enabled = true;
                longestAnimation.ResetToBegin();

                UIAnimation.AnimationEventHandler onCompletionHandler = null;
                onCompletionHandler = x =>
                {
                    x.AnimationCompletedEvent -= onCompletionHandler;
                    UpdateStatus(AlertStatus.Hidden);

                    // Deactivation waits until completion because the animation needs the object
                    // to stay active while it plays.
                    gameObject.SetActive(false);

                    // HiddenEvent is raised inside this check, so it fires only when a callback
                    // was passed in, and after that callback.
                    if (onHiddenCallback != null)
                    {
                        onHiddenCallback(this);
                        FireHiddenEvent();
                    }
                };

                longestAnimation.AnimationCompletedEvent += onCompletionHandler;
            }
            else
            {
                // otherwise, immediately complete and do not disrupt the flow with a animation completion event hook
                UpdateStatus(AlertStatus.Hidden);
                // With no hide animations, the object is deactivated at once in the same call.
                gameObject.SetActive(false);

                if (onHiddenCallback != null)
                {
                    onHiddenCallback(this);
                    FireHiddenEvent();
                }
            }
        }

        /// <summary>
        /// Builds a world-space rectangle by transforming the window's local min and max corners
        /// separately.
        /// </summary>
        public Rect GetAlertWorldRect()
        {
            Rect rect = new Rect();

            rect.min = windowRect.TransformPoint(windowRect.rect.min);
            rect.max = windowRect.TransformPoint(windowRect.rect.max);

            return rect;
        }
    }
}
