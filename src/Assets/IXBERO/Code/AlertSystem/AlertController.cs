using IXBERO.AlertSystem.Animation;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.AlertSystem
{
	public sealed class AlertController : MonoBehaviour
	{
        private static AlertController _instance = null;
        
		private const int CanvasSortingOrderStart = 100;
		
		/** This GameObject is the also Canvas which houses the Image that will appear behind alerts, and should contain the
		 * animation that makes the opacity of the image go from 0 to whatever level we deem appropriate. */
		[SerializeField]
		private GameObject overlay;

		/** This is the Camera from which the alerts will all be rendered. */
		[SerializeField]
		private Camera alertCamera;

		/** These are the possible alert prefabs that all alerts contain and are instantiated from. */
		[SerializeField]
		private Alert[] alertPrefabs;
		
		/** This is an internal reference to the overlay Canvas component. */
		private Canvas _overlayCanvas;

		/** True while the overlay's fade-out animation is running. */
		private bool _overlayHiding = false;

		/** Dictionary housing the type --> Alert mapping, for faster lookup times. */
		private Dictionary<Type, Alert> _typedAlertDict = new Dictionary<Type, Alert>();

		/** This list contains all current spawned alerts. */
		private List<Alert> _alerts = new List<Alert>();
		
		/** This list contains all currently showing alerts. */
		private List<Alert> _shownAlerts = new List<Alert>();

		/** This queue contains all things that are todo once the other alert is closed and the current alert is showed. */
		private Queue<ShowAlertAction> _alertsToShow = new Queue<ShowAlertAction>();

		private struct ShowAlertAction
		{
			public Alert Alert;
			public Action<Alert> OnShowingCallback;
			public Action<Alert> OnShownCallback;
		}

		// only accessible so that alerts can point correctly at the Camera from which they will be rendered.
		// shouldn't ever need to touch this for any other classes.
		public Camera AlertCamera
		{
			get
			{
				return alertCamera;
			}
		}
		
		public GameObject Overlay
		{
			get
			{
				return overlay;
			}
		}

		public static bool IsAvailable
		{
			get
			{
                // ReferenceEquals skips Unity's overloaded null check, so a destroyed component
                // not yet cleared still counts as available.
                return !ReferenceEquals(_instance, null);
			}
		}
		
		// fetches the instance of the AlertController. If it has not been spawned in the scene, this logs an error.
		// NOTE: should only ever get called manually as a last resort. If the class hierarchy is properly set up, the AlertController
		// will become available when it is initialized as a child of the class that needs to use it.
		public static AlertController Instance
		{
			get
			{
                if (ReferenceEquals(_instance, null))
                {
					var sceneAlerts = GameObject.FindObjectsOfType<AlertController>();
					if (sceneAlerts == null || sceneAlerts.Length == 0)
					{
						Debug.LogError("Could not find an instance of " + typeof(AlertController).Name + " in the scene.");
					}
					else
					{
						if (sceneAlerts.Length > 1)
						{
							Debug.LogError("Found multiple instances of " + typeof(AlertController).Name + " in the scene.");
						}
						
						// With several controllers in the scene, the error is logged but the first
						// one found is still used. If none is found, the getter returns null.
						_instance = sceneAlerts[0];
					}
                }

				return _instance;
			}
		}

        private void AwakeSingleton()
        {
            _instance = this;
        }

        private void DestroySingleton()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }

		private void Awake()
		{
            AwakeSingleton();

			foreach (var prefab in alertPrefabs)
			{
				var alert = GameObject.Instantiate(prefab);
				// Keyed by runtime type, so two prefabs of the same type make Add throw.
				_typedAlertDict.Add(alert.GetType(), alert);
				// This keeps the prefab's name instead of the one Instantiate gives the clone.
				alert.gameObject.name = prefab.name;
				alert.transform.SetParent(transform);
				_alerts.Add(alert);
				alert.Initialize(this);
			}

			_overlayCanvas = overlay.GetComponent<Canvas>();
		}

        private void OnDestroy()
        {
            DestroySingleton();
        }

        public void DestroyInstance()
        {
            // Destroy is deferred and removes only this component, so the singleton is cleared
            // right away. OnDestroy clears it again later without effect, because of the identity
            // check.
            GameObject.Destroy(this);
            DestroySingleton();
        }

		public bool IsAlertShowing()
		{
			return _shownAlerts.Count > 0;
		}

		public bool IsAlertShowing<T>() where T : Alert
		{
			return Find<T>(_shownAlerts) != null;
		}

		public void Show<T>(Action<T> onShowingCallback = null, Action<T> onShownCallback = null) where T : Alert
		{
			ShowInternal<T>(CastAction(onShowingCallback), CastAction(onShownCallback));
		}

        [Obsolete("This will close all alerts, regardless of them being Cancellable. This could lead to strange behaviour when an alert does not want to be cancelled. Use CloseCancellablePopups instead.")]
		public void CloseVisiblePopups()
		{
			// This works on a copy so removals from _shownAlerts cannot disturb the loop.
			List<Alert> copiedCollection = new List<Alert>(_shownAlerts);
			foreach (var alert in copiedCollection)
			{
				Hide(alert);
			}
		}

		public void CloseLastPopupIfCancellable()
		{
			if (_shownAlerts.Count == 0)
			{
				return;
			}

			// Only the most recently shown alert is considered, so a non-cancellable top alert
			// blocks closing the ones beneath it.
			var alert = _shownAlerts[_shownAlerts.Count - 1];
			if (!alert.Cancellable)
			{
				return;
			}

			alert.Hide();
			UpdateCanvasSortingOrders();
			UpdateHierarchy();
		}

		/** Tells the AlertController that when the current alert has been hidden, the passed in alert should be shown. */
		public void ShowAfterOthers<T>(Action<T> onShowingCallback = null, Action<T> onShownCallback = null) where T : Alert
		{
			// Queued alerts are shown only once no alert is visible at all.
			if (_shownAlerts.Count == 0)
			{
				ShowInternal<T>(CastAction(onShowingCallback), CastAction(onShownCallback));
			}
			else
			{
				EnqueueInternal<T>(CastAction(onShowingCallback), CastAction(onShownCallback));
			}
		}

		/** Hides the passed in alert. */
		public void Hide(Alert alert)
		{
			if (alert == null)
			{
				return;
			}

			alert.PerformHideAnimations(OnAlertHidden);
		}

		/** Returns a spawned alert. */
		public Alert GetAlert<T>() where T : Alert
		{
			return Find<T>(_alerts);
		}

		private Action<Alert> CastAction<T>(Action<T> action) where T : Alert
		{
			if (action == null)
			{
				return null;
			}

			return (alert) => action(alert as T);
		}

		private static T Find<T>(List<Alert> baseClassList) where T : Alert
		{
			foreach (Alert alert in baseClassList)
			{
				// The first alert that is a T or derives from T wins.
				T target = alert as T;
				if (target != null)
				{
					return target;
				}
			}

			return default(T);
		}

		private bool PopupIsQueued<T>()
		{
			foreach (ShowAlertAction action in _alertsToShow)
			{
				if (action.Alert is T)
				{
					return true;
				}
			}

			return false;
		}
		
		/** Instructs the AlertController to show an instance of the passed in class, with the option of a callback. */
		private void ShowInternal<T>(Action<Alert> onShowingCallback = null, Action<Alert> onShownCallback = null)
			where T : Alert
		{
			// Each type has a single spawned instance, so a type already on screen is queued
			// instead of shown twice.
			if (IsAlertShowing<T>())
			{
				EnqueueInternal<T>(onShowingCallback, onShownCallback);
				return;
			}

			T alert = Find<T>(_alerts);
			if (alert == null)
			{
				Debug.LogErrorFormat("No alert exists with of type '{0}'.", typeof (T).ToString());
				return;
			}

			ShowAlertAction toBeShownAlert = new ShowAlertAction()
			{
				Alert = alert
				, OnShownCallback = onShownCallback
				, OnShowingCallback = onShowingCallback
			};

			DoShowAction(toBeShownAlert);
		}
		
		/** Enqueues the give alert to be shown once the current alert is hidden, calling the callbacks when appropriate. */
		private void EnqueueInternal<T>(Action<Alert> onShowingCallback = null, Action<Alert> onShownCallback = null)
			where T : Alert
		{
			T alert = Find<T>(_alerts);
			if (alert == null)
			{
				Debug.LogErrorFormat("No alert exists with of type '{0}'.", typeof (T).ToString());
				return;
			}

			_alertsToShow.Enqueue(new ShowAlertAction()
			{
				Alert = alert
				, OnShowingCallback = onShowingCallback
				, OnShownCallback = onShownCallback
			});
		}

		/** Alert callback received when the alert's hide animation has completed. */
		private void OnAlertHidden(Alert alert)
		{
			_shownAlerts.Remove(alert);

			UpdateCanvasSortingOrders();
			UpdateHierarchy();

			if (_shownAlerts.Count == 0)
			{
				if (_alertsToShow.Count != 0)
				{
					// Only one queued alert is shown per emptying of _shownAlerts. The overlay
					// stays visible because DoShowAction shows it again.
					DoShowAction(_alertsToShow.Dequeue());
				}
				else
				{
					SetOverlayVisibility(false);
				}
			}
		}
		
		/** Instructs the AlertController to perform the action on the given alert. */
		private void DoShowAction(ShowAlertAction showAction)
		{
			// The alert is added before sorting so it becomes the topmost and is drawn above the
			// overlay.
			_shownAlerts.Add(showAction.Alert);

			UpdateCanvasSortingOrders();
			UpdateHierarchy();

			showAction.Alert.PerformShowAnimations(showAction.OnShowingCallback, showAction.OnShownCallback);

			SetOverlayVisibility(true);
		}
		
		/** Animates the overlay in or out, based on the current alert visibility. */
		private void SetOverlayVisibility(bool visible)
		{
			// if the overlay is actually hidden or fading out, and we need to show it, then show it
			if (overlay.activeSelf != visible || (visible && _overlayHiding))
			{
				if (visible)
				{
					_overlayHiding = false;
					overlay.SetActive(true);

					UIAnimation showAnimation = UIAnimation.GetAnimation(overlay, "Fade");
					// Unsubscribing stops the hide handler from deactivating the overlay when this
					// fade-in completes.
					showAnimation.AnimationCompletedEvent -= OnAnimationCompleted;
					showAnimation.enabled = true;
					showAnimation.Reverse = false;
					showAnimation.ResetToBegin();
				}
				// conversely, if the overlay is visible and we need to hide it, then do so
				else
				{
					UIAnimation hideAnimation = UIAnimation.GetAnimation(overlay, "Fade");
					hideAnimation.enabled = true;
					hideAnimation.Reverse = true;
					// This handler stays subscribed after the fade-out finishes and is removed by
					// the next show.
					hideAnimation.AnimationCompletedEvent += OnAnimationCompleted;
					_overlayHiding = true;
					hideAnimation.ResetToBegin();
				}
			}
		}

		/** Called when the overlay's animation completes. This should be the animation that hides it after it has become transparent. */
		private void OnAnimationCompleted(UIAnimation animation)
		{
			_overlayHiding = false;
			overlay.SetActive(false);
		}
		
		/** Updates the sorting order of the canvases of all the alerts, so as to make them render in the correct order. */
		private void UpdateCanvasSortingOrders()
		{
			if (_shownAlerts.Count == 0)
			{
				return;
			}
			
			int currentOrder = CanvasSortingOrderStart;
			// Shown alerts get consecutive orders from CanvasSortingOrderStart, except the
			// topmost, which is placed just above the overlay. With three shown alerts the first
			// two get 100 and 101, the overlay 102 and the top alert 103, so only the top alert
			// sits above the overlay.
			for (int i = 0, j = _shownAlerts.Count - 1; i < j; ++i)
			{
				_shownAlerts[i].Canvas.sortingOrder = currentOrder;
				++currentOrder;
			}

			_overlayCanvas.sortingOrder = currentOrder++;
			_shownAlerts[_shownAlerts.Count - 1].Canvas.sortingOrder = currentOrder;
		}

		/** Updates the sibling indexes such that the Raycasts are drawn in the correct order. */
		private void UpdateHierarchy()
		{
			// make the first sub-parent of this object the last drawn item (all popups)
			for (int i = _shownAlerts.Count - 1; i >= 0; --i)
			{
				_shownAlerts[i].transform.SetAsFirstSibling();
			}
			
			// make the overlay the second-to-last drawn item.
			overlay.transform.SetSiblingIndex(_shownAlerts.Count - 1);
		}
	}
}
