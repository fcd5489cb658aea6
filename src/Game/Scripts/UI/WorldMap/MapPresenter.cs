/*
 * Builds territory and checkpoint presenters from keyed battleground properties, then drives an
 * orthographic camera whose visible area is mirrored by a RectTransform that is clamped inside a
 * bounding rectangle. Drag, pinch, per-frame drag inertia, and the focus and overview calls all
 * end in one of two setters that place that RectTransform, clamp it, record the camera state and
 * raise the camera-changed event. Awake reads the stored size and position from session storage,
 * and Start restores them only after it has computed the size limits; OnDestroy writes them back.
 * Camera moves, territory fades and the name fade run as coroutines, and each keeps its handle so
 * a new one can stop the old one first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using MELROREN.MultiTouch;
using MELROREN.Properties;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI.WorldMap
{
	public class MapPresenter : UIBehaviour, IDragHandler, IPinchHandler, IBeginPinchHandler, IEndPinchHandler, IEndDragHandler
	{
		/// <summary>
		/// Holds the number of territories. The per-territory keys below take the 1-based territory
		/// number in place of {0}.
		/// </summary>
		public const string TerritoryCountString = "worldmap.number_of_territories";

		// Territories and Checkpoints
		public const string TerritoryPositionXString = "worldmap.territory_{0}_pos_x";
		public const string TerritoryPositionYString = "worldmap.territory_{0}_pos_y";
		public const string TerritoryNamePositionXString = "worldmap.territory_{0}_name_pos_x";
		public const string TerritoryNamePositionYString = "worldmap.territory_{0}_name_pos_y";
		public const string TerritoryWidthString = "worldmap.territory_{0}_width";
		public const string TerritoryHeightString = "worldmap.territory_{0}_height";
		/// <summary>
		/// The value is a flat list of floats, which Vector2ArrayFromFloatList reads as consecutive
		/// x,y pairs.
		/// </summary>
		public const string TerritoryPolygonString = "worldmap.territory_{0}_polygon";
		public const string TerritoryCheckpointCountString = "worldmap.territory_{0}_checkpoint_count";
		/// <summary>
		/// {0} is the 1-based territory number and {1} the 1-based checkpoint number within it, so
		/// the third checkpoint of the second territory uses worldmap.checkpoint_2_3_pos_x.
		/// </summary>
		public const string CheckpointPositionXString = "worldmap.checkpoint_{0}_{1}_pos_x";
		public const string CheckpointPositionYString = "worldmap.checkpoint_{0}_{1}_pos_y";

		[SerializeField]
		private TerritoryPresenter territoryPrefab;
		[SerializeField]
		private CheckpointPresenter checkpointPrefab;

		[SerializeField]
		private MELROREN.Controller.MapViewDirector mapViewDirector;

		/// <summary>
		/// Stands for the camera's visible area. Its size is kept at the orthographic size times
		/// two (height) and times the aspect (width), and its position is what drags, pinches and
		/// animations change.
		/// </summary>
		[SerializeField]
		private RectTransform dragTarget;
		/// <summary>
		/// The dragTarget is clamped inside this rect, and its world rect also sets the largest
		/// camera size in Start.
		/// </summary>
		[SerializeField]
		private RectTransform clampTransform;
		[SerializeField]
		private Camera zoomCamera;

		[SerializeField]
		private FancyMapPresenter fancyMap;

		[SerializeField]
		private AnimationCurve territorySwitchCurve;
		[SerializeField]
		private AnimationCurve territoryFadeCurve;

		/// <summary>
		/// Rebuilt by LoadTerritoryPresenters, which replaces any serialized contents. Entry i has
		/// Index i, which is the index passed to the campaign.
		/// </summary>
		[SerializeField]
		private TerritoryPresenter[] territoryPresenters;
		[SerializeField]
		private CanvasGroup[] territoryNameGroups;

		/// <summary>
		/// Written on every camera change by PersistCameraState, saved to session storage on
		/// destroy and read back in Awake.
		/// </summary>
		private Vector3 _persistedCameraPosition;
		private CampaignController _campaign;

		// Session Storage
		private const string LastCameraSizeKey = "LastCameraSize";
		private const string LastCameraPositionKey = "LastCameraPosition";

		/// <summary>
		/// NaN means no stored size, in which case Start leaves the camera where the scene placed
		/// it.
		/// </summary>
		private float _lastCameraSize = float.NaN;

		private IEnumerator _cameraAnimationRoutine;
		/// <summary>
		/// One slot per territory, filled with nulls in LoadMap so FadeTerritoryToAlpha can index
		/// it directly.
		/// </summary>
		private List<IEnumerator> _territoryFades = new List<IEnumerator>();
		private IEnumerator _territoryNameFade;

		// Dragging & Pinching Physics
		[SerializeField, Header("Dragging & Pinching Physics")]
		private float dragFalloffTime;
		/// <summary>
		/// Evaluated over the time since release, normalized to dragFalloffTime. One minus its
		/// value scales the release velocity, so higher curve values mean a slower glide.
		/// </summary>
		[SerializeField]
		private AnimationCurve dragFalloffCurve;
		/// <summary>
		/// Caps the magnitude of the measured drag velocity, which limits how far a fast flick can
		/// glide.
		/// </summary>
		[SerializeField]
		private float maxDragFalloffSpeed;
		[SerializeField]
		private AnimationCurve pinchFalloffCurve;
		/// <summary>
		/// How far the pinch may push the size past _maxCameraSize before the hard clamp. It is
		/// also the span over which pinchFalloffCurve damps further zooming out.
		/// </summary>
		[SerializeField]
		private float extendedZoomOutRange;
		[SerializeField]
		private float extendedZoomInRange;
		[SerializeField]
		private AnimationCurve pinchPullBackCurve;
		[SerializeField]
		private float pinchPullBackDuration;
		/// <summary>
		/// The pointer must move more than this many pixels from where it was pressed before OnDrag
		/// pans the map, so taps and small jitters do not pan.
		/// </summary>
		[SerializeField]
		private float dragThresholdInPx = 30;

		private bool _isPinching;
		private bool _isDragging;

		public float TerritoryTransitionDuration
		{
			// The time of the curve's last key, because AnimateCameraInternal evaluates the curve
			// with elapsed seconds.
			get { return territorySwitchCurve.keys[territorySwitchCurve.length - 1].time; }
		}

		/// <summary>
		/// Largest orthographic size whose view still fits inside clampTransform. It is the upper
		/// limit for every size set through SetCameraSizeAndPosition.
		/// </summary>
		private float _maxCameraSize;
		/// <summary>
		/// Lower size limit: the average of the per-territory fit sizes, enlarged by ten percent.
		/// </summary>
		private float _overviewMinCameraSize;
		/// <summary>
		/// Largest single territory fit size, used as the zoom level for overview navigation.
		/// </summary>
		private float _overviewDefaultCameraSize;
		private float _dragStoppedTime;
		private Vector3 _dragTargetVelocity;
		private Vector3 _lastDragTargetPosition;

		// Clamp size routine
		private Coroutine _clampSizeRoutine;

		/// <summary>
		/// Set to false while focused on a territory. That stops drag, pinch, the pinch pull-back
		/// and drag inertia.
		/// </summary>
		public bool MovementEnabled
		{
			get; set;
		}

		public Camera MapCamera
		{
			get
			{
				return zoomCamera;
			}
		}

		public event Action OnCameraChangedEvent;

		private void FireOnCameraChangedEvent()
		{
			if(this.OnCameraChangedEvent != null)
			{
				this.OnCameraChangedEvent();
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Loaded this early so Start can restore the camera once the size limits exist.
			LoadSessionVariables();
		}

		protected override void Start()
		{
			base.Start();
			// Presenters must exist before LoadMap assigns their data and before the size loop
			// below reads their colliders.
			LoadMapVisuals();
			LoadMap();

			MovementEnabled = true;
			_isPinching = false;

			Rect clampRect = clampTransform.GetWorldRect();
			// For a clamp rect 2000 wide and 1000 high with aspect 1.6, this is min(500, 625) =
			// 500, so the height is the binding side.
			_maxCameraSize = Math.Min(clampRect.height / 2, clampRect.width / 2 / zoomCamera.aspect);

			int territoryCount = territoryPresenters.Length;
			_overviewDefaultCameraSize = -1;
			_overviewMinCameraSize = 0;
			for (int i = 0; i < territoryCount; i++)
			{
				PolygonCollider2D collider = territoryPresenters[i].PolygonCollider;
				Rect territoryRect = Rect.MinMaxRect(collider.bounds.min.x, collider.bounds.min.y, collider.bounds.max.x, collider.bounds.max.y);

				// The smallest size that shows the whole territory. For a 400 by 100 territory at
				// aspect 2, this is max(50, 100) = 100, because the width binds.
				float territoryMinSize = Math.Max(territoryRect.height / 2, territoryRect.width / 2 / zoomCamera.aspect);
				_overviewMinCameraSize += territoryMinSize;
				if (_overviewDefaultCameraSize < territoryMinSize)
				{
					_overviewDefaultCameraSize = territoryMinSize;
				}
			}

			// Average the per-territory fit sizes, enlarged so a territory takes up ~90% of the screen.
			_overviewMinCameraSize = (_overviewMinCameraSize / territoryCount) * 1.1f;

			// The restore is not animated, and SetCameraSizeAndPosition clamps the stored size to
			// the limits just computed.
			if (!float.IsNaN(_lastCameraSize))
			{
				SetCameraSizeAndPosition(_lastCameraSize, _persistedCameraPosition, false);
			}
		}

		protected void Update()
		{
			if(_isDragging)
			{
				// While dragging, velocity is measured from the per-frame change of position. The
				// glide after release uses this value.
				_dragTargetVelocity = (dragTarget.position - _lastDragTargetPosition) / Time.deltaTime;
				_lastDragTargetPosition = dragTarget.position;

				float velocityMagnitude = _dragTargetVelocity.magnitude;
				if(velocityMagnitude > maxDragFalloffSpeed)
				{
					// Scaling by the ratio keeps the direction and brings the magnitude down to
					// exactly maxDragFalloffSpeed.
					_dragTargetVelocity *= maxDragFalloffSpeed / velocityMagnitude;
				}
			}
			else if(MovementEnabled)
			{
				// The Epsilon floor keeps the interval positive. For example, with dragFalloffTime
				// 0.5 and 0.25 s since release, the normalized time is 0.5. If the curve gives 0.3
				// there, the map moves at 70% of the release velocity.
				float dragFalloffStopInterval = Mathf.Max(Time.time - _dragStoppedTime, Mathf.Epsilon);
				if(dragFalloffStopInterval <= dragFalloffTime)
				{
					float dragFalloffStopNormalizedTime = dragFalloffStopInterval / dragFalloffTime;
					float speedFactor = 1 - dragFalloffCurve.Evaluate(dragFalloffStopNormalizedTime);
					SetCameraPosition(dragTarget.position + _dragTargetVelocity * speedFactor * Time.deltaTime);
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Stores the last size and position so a later MapPresenter in the same session can
			// restore them in Awake and Start.
			SaveSessionVariables();
		}

		private void LoadSessionVariables()
		{
			RootController rootController = RootController.Instance;
			if(rootController != null)
			{
				Dictionary<string, object> sessionStorage = rootController.GetSessionStorage();

				// The size is read from the LastCameraPositionKey entry, the same entry
				// SaveSessionVariables writes it to, so both keys must change together. Position
				// uses separate x, y and z entries.
				_lastCameraSize = StorageHelpers.DictionaryField.Get(sessionStorage, float.NaN, LastCameraPositionKey);
				float x = StorageHelpers.DictionaryField.Get(sessionStorage, 0f, "LastCameraPositionx");
				float y = StorageHelpers.DictionaryField.Get(sessionStorage, 0f, "LastCameraPositiony");
				float z = StorageHelpers.DictionaryField.Get(sessionStorage, 0f, "LastCameraPositionz");
				_persistedCameraPosition = new UnityEngine.Vector3(x, y, z);
			}
		}

		private void SaveSessionVariables()
		{
			RootController rootController = RootController.Instance;
			if(rootController != null)
			{
				Dictionary<string, object> sessionStorage = rootController.GetSessionStorage();
				StorageHelpers.DictionaryField.Set(sessionStorage, LastCameraPositionKey, _lastCameraSize);
				StorageHelpers.DictionaryField.Set(sessionStorage, "LastCameraPositionx", _persistedCameraPosition.x);
				StorageHelpers.DictionaryField.Set(sessionStorage, "LastCameraPositiony", _persistedCameraPosition.y);
				StorageHelpers.DictionaryField.Set(sessionStorage, "LastCameraPositionz", _persistedCameraPosition.z);
			}
		}

		/// <summary>
		/// The checkpoint value only gates the call. Every territory then refreshes its own
		/// checkpoint data.
		/// </summary>
		public void OnCheckpointCompleted(CheckpointProperties checkpoint)
		{
			if(checkpoint == null)
			{
				return;
			}

			for(int i = 0; i < territoryPresenters.Length; i++)
			{
				territoryPresenters[i].SetCheckpointData();
			}
		}

		/// <summary>
		/// Searches the territories in order and returns the first presenter that claims the
		/// checkpoint, or null if none does.
		/// </summary>
		public CheckpointPresenter GetCheckpointPresenter(CheckpointData checkpoint)
		{
			for(int i = 0; i < territoryPresenters.Length; i++)
			{
				CheckpointPresenter presenter = territoryPresenters[i].GetCheckpointPresenter(checkpoint);
				if(presenter != null)
				{
					return presenter;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null if the index is outside the valid range.
		/// </summary>
		public TerritoryPresenter GetTerritoryPresenter(int index)
		{
			if(index < 0 || index >= territoryPresenters.Length)
			{
				Debug.LogErrorFormat(
					"Cannot retrieve territory presenter {0}, only values in the range [{1}, {2}) are valid.",
					index, 0, territoryPresenters.Length);
				return null;
			}

			return territoryPresenters[index];
		}

		/// <summary>
		/// Disables free movement first, so inertia and gestures do not fight the focus animation.
		/// The previous territory fades out only when it differs and is a valid index. Names fade
		/// with animation only when coming from no territory (previous &lt; 0); otherwise they jump
		/// to 0.
		/// </summary>
		public void FocusOnTerritory(int territoryIndex, int prevTerritoryIndex)
		{
			MovementEnabled = false;

			if(territoryIndex != prevTerritoryIndex && prevTerritoryIndex >= 0)
			{
				FadeTerritoryToAlpha(prevTerritoryIndex, 0, true);
			}

			FadeTerritoryToAlpha(territoryIndex, 1, true);
			FocusCameraOnTerritory(territoryPresenters[territoryIndex], true);
			FadeTerritoryNamesToAlpha(0, prevTerritoryIndex < 0);
		}

		/// <summary>
		/// Zooms out to the overview size around the current position and fades the last territory
		/// out. With no last territory, the names appear at once and the camera stays put.
		/// </summary>
		public void EnableOverviewMode(int lastViewedTerritory)
		{
			MovementEnabled = true;
			if(lastViewedTerritory >= 0)
			{
				SetCameraSizeAndPosition(_overviewDefaultCameraSize, dragTarget.position, true);
				FadeTerritoryToAlpha(lastViewedTerritory, 0, true);
			}
			FadeTerritoryNamesToAlpha(1, lastViewedTerritory >= 0); // If there is a last viewed territory, animate; otherwise just jump immediately.
		}

		public void NavigateToTerritoryInOverviewMode(int territoryIndex, Vector2 viewportSpaceOffset)
		{
			// Converts the viewport offset to world units at the overview size. With size 100,
			// aspect 1.5 and offset (0.1, 0.2), this gives x = 30 and y = -40, because the y axis
			// is flipped.
			float worldSpaceXOffset = _overviewDefaultCameraSize * 2 * zoomCamera.aspect * viewportSpaceOffset.x;
			float worldSpaceYOffset = _overviewDefaultCameraSize * 2 * -viewportSpaceOffset.y;

			PolygonCollider2D collider = territoryPresenters[territoryIndex].PolygonCollider;
			Rect territoryRect = Rect.MinMaxRect(collider.bounds.min.x, collider.bounds.min.y, collider.bounds.max.x, collider.bounds.max.y);

			Vector3 targetPosition = new Vector3(territoryRect.center.x + worldSpaceXOffset, territoryRect.center.y + worldSpaceYOffset, dragTarget.position.z);

			SetCameraSizeAndPosition(_overviewDefaultCameraSize, targetPosition, true);
		}

		public void ZoomOutMaximally()
		{
			// Keeps the current pivot point and jumps without animation to the largest size, which
			// is then clamped into the bounds.
			SetCameraSizeAndPosition(_maxCameraSize, dragTarget.TransformPoint(Vector3.zero), false);
		}

		public void LoadMapVisuals()
		{
			// Destroys existing territory presenters under fancyMap first, so repeated loads do
			// not stack duplicates. The destruction is immediate, so they are gone before the new
			// ones are created.
			ClearChildren();

			LoadTerritoryPresenters();

			LoadCheckpointPresenters();
		}

		private void ClearChildren()
		{
			TerritoryPresenter[] territoryPresenters = fancyMap.GetComponentsInChildren<TerritoryPresenter>();
			foreach(TerritoryPresenter presenter in territoryPresenters)
			{
				DestroyImmediate(presenter.gameObject);
			}
		}

		private void LoadTerritoryPresenters()
		{
			CachedPropertiesManager properties = CalrofenLocalizations.BattlegroundProperties;

			// A missing count yields 0, which leaves both arrays empty.
			int territoryCount = properties.GetProperty(TerritoryCountString, 0);

			territoryPresenters = new TerritoryPresenter[territoryCount];
			territoryNameGroups = new CanvasGroup[territoryCount];

			// Iterate territories
			for(int territoryIndex = 0; territoryIndex < territoryCount; territoryIndex++)
			{
				// Array indices are 0-based while property keys are 1-based.
				int territoryNumber = territoryIndex + 1;

				// Load territory data.
				float territoryPositionX = properties.GetProperty(string.Format(TerritoryPositionXString, territoryNumber), 0f);
				float territoryPositionY = properties.GetProperty(string.Format(TerritoryPositionYString, territoryNumber), 0f);
				float territoryWidth = properties.GetProperty(string.Format(TerritoryWidthString, territoryNumber), 0f);
				float territoryHeight = properties.GetProperty(string.Format(TerritoryHeightString, territoryNumber), 0f);
				Vector2[] territoryPolygon = Vector2ArrayFromFloatList(properties.GetProperty<List<float>>(string.Format(TerritoryPolygonString, territoryNumber), null));
				// If no name key is configured, the territory gets this fallback key.
				string territoryName = properties.GetProperty(string.Format("worldmap.territory_{0}_name", territoryNumber), "battleground_n");
				float territoryNamePositionX = properties.GetProperty(string.Format(TerritoryNamePositionXString, territoryNumber), 0f);
				float territoryNamePositionY = properties.GetProperty(string.Format(TerritoryNamePositionYString, territoryNumber), 0f);

				TerritoryPresenter territory = Instantiate(territoryPrefab);
				territory.transform.SetParent(fancyMap.transform);
				territory.name = "Territory" + territoryNumber;

				territory.Index = territoryIndex;
				territory.TerritoryNameKey = territoryName;
				territory.MapViewDirector = mapViewDirector;

				// Set position, size, and polygon
				territory.RectTransform.localPosition = new Vector3(territoryPositionX, territoryPositionY, 0);
				territory.RectTransform.sizeDelta = new Vector2(territoryWidth, territoryHeight);
				// Replaces path 0 of the collider with the configured outline. The camera code
				// derives each territory's bounds from this collider.
				territory.PolygonCollider.SetPath(0, territoryPolygon);

				// Location of name relative to polygon origin
				territory.ChildCanvasGroup.transform.localPosition = new Vector3(territoryNamePositionX, territoryNamePositionY, 0);

				territoryPresenters[territoryIndex] = territory;
				territoryNameGroups[territoryIndex] = territory.ChildCanvasGroup;
			}
		}

		private void LoadCheckpointPresenters()
		{
			CachedPropertiesManager properties = CalrofenLocalizations.BattlegroundProperties;

			// Reads the count again. It must equal the count used by LoadTerritoryPresenters,
			// because it indexes territoryPresenters directly.
			int territoryCount = properties.GetProperty(TerritoryCountString, 0);

			// Iterate territories
			for(int territoryIndex = 0; territoryIndex < territoryCount; territoryIndex++)
			{
				int territoryNumber = territoryIndex + 1;

				int territoryCheckpointCount = properties.GetProperty(string.Format(TerritoryCheckpointCountString, territoryNumber), 0);
				// Each checkpoint is parented to its territory, so its localPosition is relative
				// to that territory.
				territoryPresenters[territoryIndex].CheckpointPresenters = new CheckpointPresenter[territoryCheckpointCount];

				// Iterate checkpoints on the territory
				for(int checkpointIndex = 0; checkpointIndex < territoryCheckpointCount; checkpointIndex++)
				{
					int checkpointNumber = checkpointIndex + 1;

					float checkpointPositionX = properties.GetProperty(string.Format(CheckpointPositionXString, territoryNumber, checkpointNumber), 0f);
					float checkpointPositionY = properties.GetProperty(string.Format(CheckpointPositionYString, territoryNumber, checkpointNumber), 0f);

					CheckpointPresenter checkpoint = Instantiate(checkpointPrefab);
					checkpoint.transform.SetParent(territoryPresenters[territoryIndex].transform);
					checkpoint.name = "Checkpoint" + territoryNumber + "_" + checkpointNumber;

					territoryPresenters[territoryIndex].CheckpointPresenters[checkpointIndex] = checkpoint;
					territoryPresenters[territoryIndex].CheckpointPresenters[checkpointIndex].RectTransform.localPosition = new Vector3(checkpointPositionX, checkpointPositionY, 0);
				}
			}
		}

		private Vector2[] Vector2ArrayFromFloatList(List<float> data)
		{
			// Integer division drops a trailing unpaired value; for example, 5 floats produce 2
			// points.
			Vector2[] result = new Vector2[data.Count/2];
			
			for(int i = 0; i < result.Length; i++)
			{
				result[i] = new Vector2(data[i * 2], data[i * 2 + 1]);
			}

			return result;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if(_isPinching || !MovementEnabled)
			{
				return;
			}

			// Once the threshold is crossed, _isDragging stays true until OnEndDrag, even if the
			// pointer comes back near the press point.
			if(Vector2.Distance(eventData.pressPosition, eventData.position) > dragThresholdInPx)
			{
				_isDragging = true;
			}

			if(_isDragging)
			{
				// Maps the pointer's last movement through the camera so the pan matches the
				// finger at any zoom. Subtracting the delta makes the map follow the finger.
				Vector3 a = zoomCamera.ScreenToWorldPoint(eventData.position - eventData.delta);
				Vector3 b = zoomCamera.ScreenToWorldPoint(eventData.position);
				Vector3 dragDelta = b - a;

				SetCameraPosition(dragTarget.position - dragDelta);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_isDragging = false;
			_dragStoppedTime = Time.time;
		}

		/// <summary>
		/// Stops any camera animation or pull-back, so they do not overwrite the size the pinch
		/// sets each frame.
		/// </summary>
		public void OnBeginPinch(PinchEventData pinchEvent)
		{
			if(!MovementEnabled)
			{
				return;
			}

			_isPinching = true;

			if(_cameraAnimationRoutine != null)
			{
				StopCoroutine(_cameraAnimationRoutine);
			}

			if(_clampSizeRoutine != null)
			{
				StopCoroutine(_clampSizeRoutine);
			}
		}

		public void OnPinch(PinchEventData pinchEvent)
		{
			if(!MovementEnabled)
			{
				return;
			}

			Vector3 oldWorldCenter = zoomCamera.ScreenToWorldPoint(pinchEvent.Center);
			Vector3 oldViewportCenter = zoomCamera.ScreenToViewportPoint(pinchEvent.Center);
			// This is the world offset from the current pinch center back to the previous one.
			// Adding it later pans the map with the moving fingers.
			Vector3 oldWorldPreviousCenter = zoomCamera.ScreenToWorldPoint(pinchEvent.Center - pinchEvent.Delta) - oldWorldCenter;
			float oldOrthoSize = zoomCamera.orthographicSize;

			float newOrthoSize = oldOrthoSize;

			// Apply proportionally fading zoom speed on E.O.R/E.O.I
			if (oldOrthoSize > _maxCameraSize && pinchEvent.ScaleDelta < 1)
			{
				// Beyond the limit the zoom slows down. With max 500, range 100 and size 550,
				// progress is 0.5. The curve value there blends ScaleDelta toward 1, and a factor
				// of 1 means no further zoom.
				float extendedZoomProgress = Mathf.Clamp01((oldOrthoSize - _maxCameraSize) / extendedZoomOutRange);
				float interpolant = pinchFalloffCurve.Evaluate(extendedZoomProgress);
				newOrthoSize /= Mathf.Lerp(pinchEvent.ScaleDelta, 1, interpolant);
			}
			else if (oldOrthoSize < _overviewMinCameraSize && pinchEvent.ScaleDelta > 1)
			{
				float extendedZoomProgress = Mathf.Clamp01((_overviewMinCameraSize - oldOrthoSize) / extendedZoomInRange);
				float interpolant = pinchFalloffCurve.Evaluate(extendedZoomProgress);
				newOrthoSize /= Mathf.Lerp(pinchEvent.ScaleDelta, 1, interpolant);
			}
			else // Apply raw pinch scale
			{
				// A ScaleDelta above 1 (fingers spreading) shrinks the size, which zooms in.
				newOrthoSize /= pinchEvent.ScaleDelta;
			}

			// Clamp ortho size within limits, allowing for extended zoom range
			zoomCamera.orthographicSize = Mathf.Clamp(newOrthoSize, _overviewMinCameraSize - extendedZoomInRange, _maxCameraSize + extendedZoomOutRange);
			// The drag target is resized before the new center is measured and before the clamp,
			// so both use the new view extent.
			SyncDragTargetSizeWithCamera();
			// The offset between the old and new world points under the same viewport point keeps
			// the content under the fingers fixed while zooming.
			Vector3 newWorldCenter = zoomCamera.ViewportToWorldPoint(oldViewportCenter);

			// Change drag target position to sync with current pinch
			SetCameraPosition(dragTarget.position + (oldWorldCenter - newWorldCenter) + oldWorldPreviousCenter);
		}

		/// <summary>
		/// Starts animating the size back inside the normal limits, but only while movement is
		/// enabled.
		/// </summary>
		public void OnEndPinch(PinchEventData pinchEvent)
		{
			_isPinching = false;

			if(_clampSizeRoutine != null)
			{
				StopCoroutine(_clampSizeRoutine);
			}

			if(MovementEnabled)
			{
				_clampSizeRoutine = StartCoroutine(CoClampSizeAnimation());
			}
		}

		private void LoadMap()
		{
			RootController rootController = RootController.Instance;
			// Unlike the session helpers, this code does not check RootController.Instance for
			// null before using it.
			_campaign = rootController.CampaignController;

			TerritoryData highestUnlockedTerritory = _campaign.GetHighestUnlockedTerritory();

			// Load territories
			TerritoryPresenter highestUnlockedTerritoryPresenter = null;
			for(int i = 0; i < territoryPresenters.Length; i++)
			{
				TerritoryPresenter presenter = territoryPresenters[i];

				presenter.SetTerritoryData(_campaign.GetTerritory(presenter.Index));
				presenter.GeneratePaths();

				// Compares references to pick out the presenter that shows the highest unlocked
				// territory.
				if(presenter.TerritoryData == highestUnlockedTerritory)
				{
					highestUnlockedTerritoryPresenter = presenter;
				}

				// Inserting at i in a list that grows by one each pass adds one null slot per
				// territory, in order.
				_territoryFades.Insert(i, null);
			}

			if(fancyMap != null)
			{
				fancyMap.SetHighestTerritory(highestUnlockedTerritoryPresenter.Index);
			}
		}

		private void FadeTerritoryToAlpha(int index, float alpha, bool animated = true)
		{
			// Stopping and clearing the old routine lets a new fade start from whatever alpha the
			// old one reached.
			if(_territoryFades[index] != null)
			{
				StopCoroutine(_territoryFades[index]);
				_territoryFades[index] = null;
			}

			if(animated)
			{
				IEnumerator routine = FadeTerritoryAnimation(index, alpha);
				_territoryFades[index] = routine;
				StartCoroutine(routine);
			}
			else
			{
				territoryPresenters[index].SetAlpha(alpha);
			}
		}

		private void FadeTerritoryNamesToAlpha(float alpha, bool animated = true)
		{
			if(_territoryNameFade != null)
			{
				StopCoroutine(_territoryNameFade);
				_territoryNameFade = null;
			}

			if(animated)
			{
				// The assignment inside the call keeps the handle so the next call can stop this
				// fade.
				StartCoroutine(_territoryNameFade = FadeTerritoryNamesAnimation(alpha));
			}
			else
			{
				SetTerritoryNamesAlpha(alpha);
			}
		}

		private void FocusCameraOnTerritory(TerritoryPresenter territoryPresenter, bool animated)
		{
			if(territoryPresenter == null)
			{
				UnityEngine.Debug.LogError("Can't zoom in on a NULL territory.");
				return;
			}

			// Get target on-screen size of colliders.
			PolygonCollider2D collider = territoryPresenter.PolygonCollider;
			Rect territoryRect = Rect.MinMaxRect(collider.bounds.min.x, collider.bounds.min.y, collider.bounds.max.x, collider.bounds.max.y);

			// Calculate ideal size
			// Find screen space rect for map space rect
			Rect screenTerritoryRect = dragTarget.GetWorldRect();

			// Inverts the fit factor returned by the ScaleToFit extension for the territory bounds
			// against the current view rect. It then scales the view's half-height to get the
			// target size.
			float scaleToFit = 1 / territoryRect.ScaleToFit(screenTerritoryRect);

			// Calculate required ortho size
			float orthoSize = dragTarget.rect.height * 0.5f * scaleToFit;

			// Find center of collider
			Vector3 position = new Vector3(territoryRect.center.x, territoryRect.center.y, dragTarget.position.z);

			SetCameraSizeAndPosition(orthoSize, position, animated);
		}

		private void SetCameraSizeAndPosition(float sizeTarget, Vector3 positionTarget, bool animated)
		{
			if(_cameraAnimationRoutine != null)
			{
				StopCoroutine(_cameraAnimationRoutine);
			}

			// Every size routed through here stays within the normal limits. Only OnPinch goes
			// past them, and CoClampSizeAnimation pulls it back.
			sizeTarget = Mathf.Clamp(sizeTarget, _overviewMinCameraSize, _maxCameraSize);

			if(animated)
			{
				StartCoroutine(_cameraAnimationRoutine = AnimateCameraInternal(sizeTarget, positionTarget));
			}
			else
			{
				SetCameraSizeAndPositionInternal(sizeTarget, positionTarget);
			}
		}

		private IEnumerator AnimateCameraInternal(float sizeTarget, Vector3 positionTarget)
		{
			float initialOrthographicSize = this.zoomCamera.orthographicSize;
			float finalOrthographicSize = sizeTarget;

			Vector3 initialPostion = dragTarget.position;
			Vector3 finalPosition = positionTarget;

			float startTime = Time.time;
			float duration = TerritoryTransitionDuration;
			float endTime = startTime + duration;
			float currentTime = startTime;

			while(currentTime < endTime)
			{
				// The curve is evaluated in seconds, with elapsed time clamped to [0, duration].
				// Its output is the lerp fraction for both size and position.
				float percentage = territorySwitchCurve.Evaluate(Mathf.Clamp(currentTime - startTime, 0, duration));

				SetCameraSizeAndPositionInternal(Mathf.Lerp(initialOrthographicSize, finalOrthographicSize, percentage), Vector3.Lerp(initialPostion, finalPosition, percentage));

				yield return null;
				currentTime = Time.time;
			}

			// Sets the exact final state after the loop, because the last frame may end short of
			// the curve's end.
			SetCameraSizeAndPositionInternal(finalOrthographicSize, finalPosition);
			_cameraAnimationRoutine = null;
		}

		private void SetCameraSizeAndPositionInternal(float size, Vector3 position)
		{
			this.zoomCamera.orthographicSize = size;

			this.dragTarget.position = position;
			SyncDragTargetSizeWithCamera();
			// Clamping after resizing keeps a larger view inside the bounds. State is persisted
			// afterwards, so it records the clamped position.
			this.dragTarget.ClampRectTransform(clampTransform);

			PersistCameraState();

			FireOnCameraChangedEvent();
		}

		private void SetCameraPosition(Vector3 position)
		{
			this.dragTarget.position = position;
			this.dragTarget.ClampRectTransform(clampTransform);

			PersistCameraState();

			FireOnCameraChangedEvent();
		}

		private void SyncDragTargetSizeWithCamera()
		{
			// Size 100 at aspect 1.5 gives a 200-high, 300-wide rect, which matches the camera's
			// visible world area.
			dragTarget.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, zoomCamera.orthographicSize * 2);
			dragTarget.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, zoomCamera.orthographicSize * 2 * zoomCamera.aspect);
		}

		private void PersistCameraState()
		{
			_persistedCameraPosition = this.dragTarget.position;
			this._lastCameraSize = zoomCamera.orthographicSize;
		}

		private IEnumerator FadeTerritoryAnimation(int index, float endAlpha)
		{
			return territoryPresenters[index].FadeTerritoryAnimation(endAlpha);
		}

		private IEnumerator FadeTerritoryNamesAnimation(float endAlpha)
		{
			if(territoryNameGroups == null || territoryNameGroups.Length == 0)
			{
				yield break;
			}

			// The first group's alpha is used as the start value for every group.
			float startAlpha = territoryNameGroups[0].alpha;
			float currentTime = 0;
			float animationLength = territoryFadeCurve.keys[territoryFadeCurve.length - 1].time;
			while(currentTime < animationLength)
			{
				// The curve is evaluated with elapsed seconds, accumulated from deltaTime, up to
				// the time of its last key.
				float percentage = territoryFadeCurve.Evaluate(currentTime);
				SetTerritoryNamesAlpha(Mathf.Lerp(startAlpha, endAlpha, percentage));
				yield return null;
				currentTime += Time.deltaTime;
			}

			SetTerritoryNamesAlpha(endAlpha);
		}

		private void SetTerritoryNamesAlpha(float alpha)
		{
			for(int i = 0, count = territoryNameGroups.Length; i < count; i++)
			{
				// Names of locked territories stay at 0 whatever alpha is asked for.
				territoryNameGroups[i].alpha = _campaign.GetTerritory(i).IsUnlocked ? alpha : 0;
			}
		}

		private IEnumerator CoClampSizeAnimation()
		{
			float targetSize;
			// Picks the nearest limit when the size is out of range. When it is already in range,
			// the target equals the current size, so the loop only re-applies the size and
			// re-clamps the position.
			if (zoomCamera.orthographicSize > _maxCameraSize)
			{
				targetSize = _maxCameraSize;
			}
			else if(zoomCamera.orthographicSize < _overviewMinCameraSize)
			{
				targetSize = _overviewMinCameraSize;
			}
			else
			{
				targetSize = zoomCamera.orthographicSize;
			}

			float startTime = Time.time;
			float endTime = Time.time + pinchPullBackDuration;
			float startSize = zoomCamera.orthographicSize;

			while(Time.time < endTime)
			{
				// The normalized time runs from 0 to just under 1, and the pull-back curve
				// reshapes it before the lerp.
				float normalizedTime = (Time.time - startTime) / pinchPullBackDuration;
				float curvedTime = pinchPullBackCurve.Evaluate(normalizedTime);
				float currentSize = Mathf.Lerp(startSize, targetSize, curvedTime);
				SetCameraSizeAndPositionInternal(currentSize, dragTarget.position);

				yield return null;
			}

			// In case we've overshot with the framerate.
			SetCameraSizeAndPositionInternal(targetSize, dragTarget.position);
		}
	}
}
