/*
 * Runs one card in the player's hand: it shows the card's energy cost, grays the card's head image
 * by how far the player's current energy covers that cost, and lets the player drag the card onto
 * a table slot to play it. Pointer down lifts and enlarges the card, and OnDrag moves it under the
 * pointer and makes the nearest slot in a box overlap glow. Pointer up then either passes an
 * unlocked slot to the play callback or animates the card back to the hand. Start records the
 * resting position and scale that every reset and snap-back returns to. Initialize must run before
 * clicks arrive, because OnPointerClick uses the battle presenter. Only one animation coroutine
 * runs at a time: each starter stops the running one first.
 */
namespace MELROREN.Battle.Card
{
    using System;
    using System.Collections;
    using Audio;
    using Model;
    using MELROREN.Properties;
    using MELROREN.UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using ExtensionMethods;
    using IXBERO.Localization;
    using TMPro;

    /// <summary>
    /// Unity's EventSystem calls the four pointer handlers. The _isDragging flag links them, so
    /// OnDrag and OnPointerUp do nothing unless OnPointerDown started a drag on this card.
    /// </summary>
    public class HandCardPresenter : MonoBehaviour, IDragHandler, IPointerClickHandler, IPointerDownHandler,
        IPointerUpHandler
    {
        [HeaderAttribute("Drag Parameters")]
        [TooltipAttribute("Used to ensure this card is in front of all other cards while dragging.")]
        [SerializeField]
        private float dragZDistance = 0.05f;

        [TooltipAttribute("Used to create a 'pickup' feeling.")]
        [SerializeField]
        private Vector3 dragBeginScale = new Vector3(1.4f, 1.4f, 1.4f);

        [TooltipAttribute("Used to create a 'drop' feeling.")]
        [SerializeField]
        private Vector3 dragEndScale = new Vector3(1.35f, 1.35f, 1.35f);

        [TooltipAttribute("Used to check whether the card hovers over a slot.")]
        [SerializeField]
        private Vector3 dragBoxExtents = new Vector3(1.0f, 1.0f, 1.0f);

        [HeaderAttribute("Stack -> Hand Parameters")]
        [SerializeField]
        [TooltipAttribute("Used to ensure this card is in front of all other cards while moving.")]
        private float stackToHandZDistance = 0.05f;

        [SerializeField]
        private Vector3 stackToHandStartScale = new Vector3(0.93f, 0.93f, 0.93f);

        [SerializeField]
        private float stackToHandDurationInSeconds = 0.3f;

        [SerializeField]
        private AnimationCurve stackToHandMovementCurve;

        [SerializeField]
        private AnimationCurve stackToHandScalingCurve;

        [HeaderAttribute("Snap back to Hand Parameters")]
        [SerializeField]
        private float snapToHandDurationInSeconds = 0.1f;

        [SerializeField]
        private AnimationCurve snapToHandMovementCurve;

        [SerializeField]
        private AnimationCurve snapToHandScalingCurve;

        [SerializeField]
        [HeaderAttribute("Move Animation")]
        private float moveDurationInSeconds = 0.4f;

        [SerializeField]
        private AnimationCurve moveCurve;

        [SerializeField]
        private Generic3DCardPresenter cardPresenter;

        [SerializeField]
        private TraitIconController traitIcons;

        [SerializeField]
        private MeshRenderer grayScaleImage;

        [SerializeField]
        private TextMeshProUGUI energy;

        private BattlePlayer _player;
        private BattlePresenter _battlePresenter;
        private PlayerCard _card;
        private Action<BattleCardSlot> _playCardCallback;

        /// <summary>
        /// Holds the x and y of each table slot, in the same order as _tableSlots.
        /// </summary>
        private Vector2[] _throwTargets;
        private BattleCardSlot[] _tableSlots;
        private GrayscaleShader _grayscaleShader;

        private bool _isDragging;
        private BattleCardSlot _hoveringSlot;

        /// <summary>
        /// Holds the single running animation iterator. Each Co* helper stops it before it starts a
        /// new one, and each animation sets it back to null when it runs to completion.
        /// </summary>
        private IEnumerator _animationRoutine;

        public Vector3 DefaultPosition { get; private set; }
        public Vector3 DefaultScale { get; private set; }

        private bool IsAnimating
        {
            get { return _animationRoutine != null; }
        }

        public PlayerCard Card
        {
            get { return _card; }
        }

        public TraitIconController TraitIcons
        {
            get { return traitIcons; }
        }

        private void Awake()
        {
            // Wraps the renderer's second material, so the mesh needs at least two materials or
            // this index throws.
            _grayscaleShader = new GrayscaleShader(grayScaleImage.materials[1]);
        }

        // Use this for initialization
        protected void Start()
        {
            // Captured before anything moves the card. This is the resting pose that
            // ResetTransform and the snap-back animation restore.
            DefaultPosition = gameObject.transform.position;
            DefaultScale = gameObject.transform.localScale;
            // Climbs three parents and looks for a child named "TableCards", so the scene
            // hierarchy must have exactly this shape or Find returns null and the call throws.
            _tableSlots = transform.parent.parent.parent.Find("TableCards").GetComponentsInChildren<BattleCardSlot>();
            _throwTargets = new Vector2[_tableSlots.Length];
            for (var i = 0; i < _tableSlots.Length; i++)
            {
                _throwTargets[i] = new Vector2(_tableSlots[i].transform.position.x,
                    _tableSlots[i].transform.position.y);
            }

            _grayscaleShader.SetOffsets(Constants.CardHeadSpriteRect);
            _grayscaleShader.SetDarken(true);

            // The card starts hidden. SetData with non-null data, or PlayerTakesCard, shows it.
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        protected void Update()
        {
            if (_player == null || _card == null)
            {
                return;
            }

            // The ratio is clamped to 0..1, so energy well above the cost still gives full
            // progress and never overshoots the shader range.
            _grayscaleShader.SetProgress(Mathf.Clamp01(_player.CurrentEnergy / _card.EnergyCost));
        }

        protected void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireCube(transform.position, dragBoxExtents * 2);
        }

        public void Initialize(BattlePlayer player, BattlePresenter presenter)
        {
            _player = player;
            _battlePresenter = presenter;
        }

        public void SetData(PlayerCard data, Texture cardTexture, Action<BattleCardSlot> playCardCallback)
        {
            _card = data;
            _playCardCallback = playCardCallback;
            // Null data hides the card. ResetTransform runs in both cases, so a hidden card is
            // already at its resting pose and default layer when it is reused.
            gameObject.SetActive(data != null);
            ResetTransform();

            if (data == null)
            {
                return;
            }

            TextLocalizer.SetOriginalText(energy, Localization.Integer(data.EnergyCost), true, true);

            cardPresenter.SetCard(_card.Properties, cardTexture);

            traitIcons.Initialize(_card.Properties, _card.Level, false);
        }

        public void PlayCard()
        {
            // Passing nulls hides the card and drops the play callback, so a later pointer up
            // cannot fire it again.
            SetData(null, null, null);
        }

        public void BattleSlotTaken()
        {
            // Animates from the card's current pose, usually at the slot where it was dropped,
            // back to DefaultPosition and DefaultScale.
            CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
        }

        public void InsufficientEnergy()
        {
            CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
        }

        public void PlayerTakesCard(StackCardSlot stackCardSlot, PlayerCard playerCard, Texture cardTexture,
            Action<BattleCardSlot> playCardCallback)
        {
            // SetData runs first to set content and callback. Its ResetTransform pose is then
            // overwritten by the stack start pose below.
            SetData(playerCard, cardTexture, playCardCallback);

            var startPosition = stackCardSlot.transform.position;
            startPosition.z -= stackToHandZDistance;

            gameObject.transform.position = startPosition;
            gameObject.transform.localScale = stackToHandStartScale;

            // Ensures the object is active before the coroutine starts, because Unity will not
            // start a coroutine on an inactive object; SetData only activates it for non-null
            // data.
            gameObject.SetActive(true); 

            var endPosition = DefaultPosition;
            endPosition.z -= stackToHandZDistance;

            // Flies the card from the raised stack position to the raised resting position. The
            // animation lowers it by stackToHandZDistance when it ends.
            CoPlayerTakesCardAnimation(gameObject.transform.position, gameObject.transform.localScale, endPosition,
                DefaultScale);

            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved);
        }

        public void PlayerMovesCard(Vector3 fromPosition)
        {
            // Animates position only, from the given point to DefaultPosition. Scale and layer are
            // not touched.
            CoMoveAnimation(fromPosition, DefaultPosition);
        }

        public void AbortDrag()
        {
            // Does nothing unless a drag is in progress on an active card. Otherwise it animates
            // back, ends the drag and clears any glowing slot.
            if (gameObject.activeInHierarchy && _isDragging)
            {
                CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
                _isDragging = false;

                if (_hoveringSlot != null)
                {
                    _hoveringSlot.SetGlow(false);
                    _hoveringSlot = null;
                }
            }
        }

        #region Implementation of POINTER event interfaces
        public delegate void DrawAnimationFinishedEventHandler(HandCardPresenter presenter);

        public event DrawAnimationFinishedEventHandler DrawAnimationFinishedEvent;

        /// <summary>
        /// Raised at the end of the draw animation. The null check lets it run with no subscribers.
        /// </summary>
        public void FireDrawAnimationFinishedEvent()
        {
            if (DrawAnimationFinishedEvent != null)
            {
                DrawAnimationFinishedEvent(this);
            }
        }

        public void OnDrag(PointerEventData pointerData)
        {
            if (!_isDragging)
            {
                return;
            }

            // The pointer takes over from any running animation so the coroutine does not fight
            // the drag position.
            StopAnimationRoutineIfRunning();

            var cardWorldPosition = pointerData.pointerCurrentRaycast.worldPosition;
            // Only x and y follow the pointer. z stays at the raised drag depth.
            gameObject.transform.position = new Vector3(cardWorldPosition.x, cardWorldPosition.y,
                gameObject.transform.position.z);

            // At most three colliders are returned, so any further overlapping slots are ignored.
            const int maxColliders = 3;
            var slotColliders = new Collider[maxColliders];
            var numColliders = Physics.OverlapBoxNonAlloc(transform.position, dragBoxExtents, slotColliders,
                Quaternion.identity, LayerMask.GetMask("Player Battle Cards Slots"));
            if (numColliders > 0)
            {
                BattleCardSlot closestBattleCardSlot = null;
                var closestDistance = float.MaxValue;

                // The buffer is freshly allocated on each call, so entries past numColliders are
                // null and are skipped.
                for (var i = 0; i < slotColliders.Length; i++)
                {
                    var col = slotColliders[i];
                    if (col == null)
                    {
                        continue;
                    }

                    var battleCardSlot = col.gameObject.GetComponent<BattleCardSlot>();
                    if (battleCardSlot == null)
                    {
                        Debug.LogWarningFormat(
                            "A GameObject without BattleCardSlot is part of the 'Player Battle Cards' layer: {0}", col
                                .gameObject.name);
                        continue;
                    }

                    // Nearness is judged on x alone. Because the test uses '>', a later slot at an
                    // equal distance replaces an earlier one. For example, a card at x 0.4 with
                    // slots at 0 and 1 measures 0.4 and 0.6, so the slot at 0 is chosen.
                    var distance = Mathf.Abs(col.transform.position.x - transform.position.x);
                    if (distance > closestDistance)
                    {
                        continue;
                    }

                    closestDistance = distance;
                    closestBattleCardSlot = battleCardSlot;
                }

                // Reached only when every overlapping collider lacked a BattleCardSlot. The card
                // snaps back, but _isDragging stays true, so further drag events still move it.
                if (closestBattleCardSlot == null)
                {
                    Debug.LogWarning("Couldn't find a battle card slot in the intersection results.");
                    CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
                }
                else
                {
                    // The glow changes only when the nearest slot changes. A locked slot still
                    // becomes the hovering slot but is not lit.
                    if (closestBattleCardSlot != _hoveringSlot)
                    {
                        if (_hoveringSlot != null)
                        {
                            _hoveringSlot.SetGlow(false);
                        }

                        _hoveringSlot = closestBattleCardSlot;
                        if (!_hoveringSlot.IsLocked)
                        {
                            _hoveringSlot.SetGlow(true);
                        }
                    }
                }
            }
            else
            {
                // No slot overlaps the box, so the previously hovered slot is unlit and forgotten.
                if (_hoveringSlot != null)
                {
                    _hoveringSlot.SetGlow(false);
                    _hoveringSlot = null;
                }
            }
        }

        public void OnPointerClick(PointerEventData pointerData)
        {
            // Shows the card's info on every click, whether or not a drag took place.
            _battlePresenter.ShowInfo(_card);
        }

        public void OnPointerDown(PointerEventData pointerData)
        {
            if (_isDragging)
            {
                return;
            }

            // Pressing during an animation freezes the card where it is, and the lift starts from
            // that pose.
            StopAnimationRoutineIfRunning();

            var dragBeginPosition = gameObject.transform.position;
            dragBeginPosition.z -= dragZDistance;

            gameObject.transform.position = dragBeginPosition;
            gameObject.transform.localScale = dragBeginScale;

            // Moves the card to the dragged-card layer. A successful drop or ResetTransform
            // returns it to the default layer.
            gameObject.SetLayer(Constants.LayerDraggedHandCard);

            _isDragging = true;
        }

        public void OnPointerUp(PointerEventData pointerData)
        {
            if (!_isDragging)
            {
                return;
            }

            StopAnimationRoutineIfRunning();

            var dragEndPosition = gameObject.transform.position;
            // Undoes the z lift from OnPointerDown.
            dragEndPosition.z += dragZDistance;

            // Snap-back paths start from this scale, so the card shrinks from dragEndScale to
            // DefaultScale.
            gameObject.transform.localScale = dragEndScale;

            // The drop target is the last slot hovered in OnDrag. An unlocked slot places the card
            // at the slot's x and y and passes the slot to the callback. The card then stays there
            // until PlayCard, BattleSlotTaken or InsufficientEnergy is called.
            if (_hoveringSlot != null)
            {
                dragEndPosition.x = _hoveringSlot.transform.position.x;
                dragEndPosition.y = _hoveringSlot.transform.position.y;

                _hoveringSlot.SetGlow(false);

                if (!_hoveringSlot.IsLocked)
                {
                    gameObject.transform.position = dragEndPosition;
                    gameObject.SetLayer(Constants.LayerDefault);

                    if (_playCardCallback != null)
                    {
                        _playCardCallback(_hoveringSlot);
                    }
                }
                else
                {
                    // A locked slot sends the card back to the hand. The layer stays on the
                    // dragged layer until the snap-back ends with ResetTransform.
                    CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
                }

                _hoveringSlot = null;
            }
            else
            {
                CoSnapBackAnimation(gameObject.transform.position, gameObject.transform.localScale);
            }

            _isDragging = false;
        }
        #endregion Implementation of POINTER event interfaces

        private void ResetTransform()
        {
            // Restores the resting pose and default layer. It is called from SetData and at the
            // end of the snap-back animation.
            gameObject.transform.position = DefaultPosition;
            gameObject.transform.localScale = DefaultScale;
            gameObject.SetLayer(Constants.LayerDefault);
        }

        #region Animations

        /// <summary>
        /// Time is elapsed over duration and can pass 1 on the last frame. Unlike the other
        /// animations there is no final assignment after the loop, so the card ends wherever
        /// moveCurve puts it at that last sample.
        /// </summary>
        private IEnumerator MoveAnimation(Vector3 sourcePosition, Vector3 targetPosition)
        {
            var elapsedTime = 0f;

            while (elapsedTime < moveDurationInSeconds)
            {
                elapsedTime += Time.deltaTime;

                var time = elapsedTime / moveDurationInSeconds;

                gameObject.transform.position =
                    Vector3.Lerp(sourcePosition, targetPosition, moveCurve.Evaluate(time));

                yield return null;
            }

            _animationRoutine = null;
        }

        private IEnumerator SnapBackAnimation(Vector3 sourcePosition, Vector3 sourceScale)
        {
            var elapsedTime = 0f;

            while (elapsedTime < snapToHandDurationInSeconds)
            {
                elapsedTime += Time.deltaTime;

                var time = elapsedTime / snapToHandDurationInSeconds;

                gameObject.transform.position =
                    Vector3.Lerp(sourcePosition, DefaultPosition, snapToHandMovementCurve.Evaluate(time));
                gameObject.transform.localScale = Vector3.Lerp(sourceScale, DefaultScale,
                    snapToHandScalingCurve.Evaluate(time));

                yield return null;
            }

            // Forces the exact resting pose and the default layer, whatever the curves produced on
            // the last frame.
            ResetTransform();

            _animationRoutine = null;
        }

        private IEnumerator PlayerTakesCardAnimation(Vector3 sourcePosition, Vector3 sourceScale,
            Vector3 destinationPosition, Vector3 destinationScale)
        {
            var elapsedTime = 0f;

            while (elapsedTime < stackToHandDurationInSeconds)
            {
                elapsedTime += Time.deltaTime;

                var time = elapsedTime / stackToHandDurationInSeconds;

                gameObject.transform.position =
                    Vector3.Lerp(sourcePosition, destinationPosition, stackToHandMovementCurve.Evaluate(time));
                gameObject.transform.localScale = Vector3.Lerp(sourceScale, destinationScale,
                    stackToHandScalingCurve.Evaluate(time));

                yield return null;
            }

            // The destination was raised by stackToHandZDistance, so adding it back puts the card
            // at DefaultPosition's z.
            var endPosition = destinationPosition;
            endPosition.z += stackToHandZDistance;

            gameObject.transform.position = endPosition;
            gameObject.transform.localScale = destinationScale;

            _animationRoutine = null;

            // Fired after the routine field is cleared, so handlers see the card with no animation
            // running.
            FireDrawAnimationFinishedEvent();
        }

        #endregion Animations

        #region Animation Helper

        private void CoMoveAnimation(Vector3 sourcePosition, Vector3 targetPosition)
        {
            StopAnimationRoutineIfRunning();

            // The assignment stores the same iterator that is passed to StartCoroutine, so
            // StopCoroutine can later stop exactly that instance.
            StartCoroutine(_animationRoutine = MoveAnimation(sourcePosition, targetPosition));
        }

        private void CoSnapBackAnimation(Vector3 sourcePosition, Vector3 sourceScale)
        {
            StopAnimationRoutineIfRunning();

            StartCoroutine(_animationRoutine = SnapBackAnimation(sourcePosition, sourceScale));
        }

        private void CoPlayerTakesCardAnimation(Vector3 sourcePosition, Vector3 sourceScale, Vector3 destinationPosition,
            Vector3 destinationScale)
        {
            StopAnimationRoutineIfRunning();

            StartCoroutine(_animationRoutine =
                PlayerTakesCardAnimation(sourcePosition, sourceScale, destinationPosition, destinationScale));
        }

        private void StopAnimationRoutineIfRunning()
        {
            if (_animationRoutine != null)
            {
                // StopCoroutine is given the same IEnumerator instance that was started. An
                // animation that ran to completion has already set the field to null, so it is
                // skipped.
                StopCoroutine(_animationRoutine);
            }
        }

        #endregion Animation Helper
    }
}
