/*
 * Drives the on-screen side of a card battle: it shows both players' table cards, the player's
 * hand, the draw stack, health and energy bars, the timer and attack effects, while a
 * BattleControllerBase holds the rules. SetBattleController has to run before the Initialize
 * methods and anything else that reads the controller, and InitializePlayer and InitializeOpponent
 * load the card textures that later card moves need. Card presenters report finished animations
 * back here, and the presenter turns them into slot-indexed events. Input goes the other way: a
 * hand card dropped on a slot becomes a table index and is passed to the controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELROREN.Model;
using MELROREN.Audio;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Properties;
using MELROREN.UI;
using MELROREN.EndOfBattle;
using MELROREN.Battle.Card;
using MELROREN.Effects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MELROREN.SceneLoading;

namespace MELROREN.Battle
{
	public class BattlePresenter : MonoBehaviour
	{
		#region constants

		// this constant is caching Animator.StringToHash("Done") because to compare hashes is faster than strings
		private static readonly int DoneStateNameHash = Animator.StringToHash("Done");

		#endregion

		#region member variables

		/// <summary>
		/// Cache of full-size card textures keyed by sprite identifier, shared by player and
		/// opponent cards. LoadLargeTextures fills it and GetLargeTexture reads it; an identifier
		/// is added at most once.
		/// </summary>
		private Dictionary<string, Texture> _cardTextures = new Dictionary<string, Texture>();

		#endregion

		#region serialized member variables

		[SerializeField]
		private Camera battleCamera;

		[SerializeField]
		private PhysicsRaycaster physicsRaycaster;

		// The visual representations of the player's cards that are currently in play
		[SerializeField]
		private BattleCardSlot[] playerTableCardSlots;

		// The visual representations of the opponents's cards that are currently in play
		[SerializeField]
		private BattleCardSlot[] opponentTableCardSlots;

		// The visual representations of the player's cards that are currently in their hand
		[SerializeField]
		private HandCardSlot[] handCardSlots;

		[SerializeField]
		private StackPresenter stackPresenter;

		[SerializeField]
		private SegmentedEnergyBarPresenter playerEnergy;
		[SerializeField]
		private SegmentedEnergyBarPresenter opponentEnergy;

		[SerializeField]
		private TMPro.TextMeshProUGUI timing;
		[SerializeField]
		private GameObject timesUp;

		[SerializeField, Space(8f)]
		private HealthBarPresenter playerHealth;

		/// <summary>
		/// Per-column points used as swoosh targets when the attacked slot is empty or dead;
		/// DoDamage treats them as local to battleRoot, and OnDrawGizmosSelected draws them as
		/// green spheres.
		/// </summary>
		[SerializeField]
		private Vector3 [] playerDamagePositions;

		[SerializeField]
		private HealthVignet playerHealthVignet;

		[SerializeField]
		private HealthBarPresenter opponentHealth;

		/// <summary>
		/// Opponent counterpart of playerDamagePositions, drawn in red by OnDrawGizmosSelected.
		/// </summary>
		[SerializeField]
		private Vector3 [] opponentDamagePositions;

		[SerializeField, Space(8f)]
		private GameObject uiRoot;

		[SerializeField]
		private GameObject battleRoot;

		[SerializeField, Header("Background")]
		private Image background;

		[SerializeField]
		private Color victoryBackgroundColor;
		[SerializeField]
		private Color defeatBackgroundColor;

		[SerializeField]
		private SpriteArray territoryBackgrounds;

		[SerializeField, Space(8f)]
		private SpeedButton speedButton;

		[SerializeField]
		private PauseButton pauseButton;

		[SerializeField]
		private BattleStartTimerPresenter startTimer;
 
		[SerializeField, Header("Swoosh effects")]
		private GameObject attackEffectPrefab;

		[SerializeField]
		private Color attackSwooshColor;

		[SerializeField]
		private Color rampageSwooshColor;

		[SerializeField]
		private Color strikeBackSwooshColor;

		[SerializeField]
		private Color poisonSwooshColor;

		#endregion

		#region properties

		public Camera BattleCamera {
			get { return battleCamera; }
		}

		#endregion

		#region event handling

		/// <summary>
		/// The index passed to these handlers is the position of the presenter's slot in the
		/// matching slot array, not a position in the model's hand or table.
		/// </summary>
		public delegate void HandCardDrawAnimationFinishedEventHandler (HandCardPresenter presenter, int index);

		public event HandCardDrawAnimationFinishedEventHandler HandCardDrawAnimationFinishedEvent;

		public delegate void OpponentPlayAnimationFinishedEventHandler (BattleCardPresenter presenter, int index);

		public event OpponentPlayAnimationFinishedEventHandler OpponentPlayAnimationFinishedEvent;

		public delegate void PlayerPlayAnimationFinishedEventHandler (BattleCardPresenter presenter, int index);

		public event PlayerPlayAnimationFinishedEventHandler PlayerPlayAnimationFinishedEvent;

		/// <summary>
		/// Finds which hand slot holds the presenter by reference, raising the event only for the
		/// first match. Nothing is raised if there are no subscribers or the presenter is in no
		/// slot.
		/// </summary>
		public void FireHandCardDrawAnimationFinishedEvent (HandCardPresenter presenter)
		{
			if (HandCardDrawAnimationFinishedEvent != null) {
				for (var index = 0; index < handCardSlots.Length; index++) {
					if (handCardSlots [index].Card == presenter) {
						HandCardDrawAnimationFinishedEvent (presenter, index);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same lookup as the hand version, over the opponent's table slots.
		/// </summary>
		public void FireOpponentPlayAnimationFinishedEvent (BattleCardPresenter presenter)
		{
			if (OpponentPlayAnimationFinishedEvent != null) {
				for (var index = 0; index < opponentTableCardSlots.Length; index++) {
					if (opponentTableCardSlots [index].Card == presenter) {
						OpponentPlayAnimationFinishedEvent (presenter, index);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same lookup as the hand version, over the player's table slots.
		/// </summary>
		public void FirePlayerPlayAnimationFinishedEvent (BattleCardPresenter presenter)
		{
			if (PlayerPlayAnimationFinishedEvent != null) {
				for (var index = 0; index < playerTableCardSlots.Length; index++) {
					if (playerTableCardSlots [index].Card == presenter) {
						PlayerPlayAnimationFinishedEvent (presenter, index);
						break;
					}
				}
			}
		}

		#endregion
		#region member variable backing fields

		private BattleControllerBase _battleController;
		private EndOfBattlePresenter _endOfBattlePresenter;

		#endregion

		#region public methods

		/// <summary>
		/// Forces both roots and the vignette on and the time's-up banner off, so the scene starts
		/// in its battle layout whatever state it was saved in.
		/// </summary>
		public void Awake ()
		{
			uiRoot.SetActive (true);
			battleRoot.SetActive (true);
			playerHealthVignet.gameObject.SetActive (true);
			timesUp.SetActive (false);
		}

		/// <summary>
		/// Subscribes to every slot's animation events; OnDestroy removes the same handlers, so the
		/// two loops must stay in step.
		/// </summary>
		public void Start ()
		{
			// Make the background material unique
			background.material = new Material(background.material);

			// Progress starts at 1; ShowBattleResult drops it to 0 when the player loses.
			background.material.SetFloat (BackgroundMaterialProgressName, 1f);

			for (var i = 0; i < opponentTableCardSlots.Length; i++) {
				var battleCardSlot = opponentTableCardSlots [i];
				// Opponent table cards are restyled once here, before any card is played into
				// them.
				battleCardSlot.Card.LookLikeOpponentCard ();
				battleCardSlot.Card.PlayAnimationFinishedEvent += FireOpponentPlayAnimationFinishedEvent;
			}

			for (var i = 0; i < playerTableCardSlots.Length; i++) {
				playerTableCardSlots [i].Card.PlayAnimationFinishedEvent += FirePlayerPlayAnimationFinishedEvent;
			}

			for (var i = 0; i < handCardSlots.Length; i++) {
				handCardSlots [i].Card.DrawAnimationFinishedEvent +=
					FireHandCardDrawAnimationFinishedEvent;
			}
		}

		protected void OnDrawGizmosSelected ()
		{
			Gizmos.color = Color.green;
			for (var i = 0; i < playerDamagePositions.Length; ++i) {
				Gizmos.DrawSphere(playerDamagePositions[i], 0.05f);
			}

			Gizmos.color = Color.red;
			for (var i = 0; i < opponentDamagePositions.Length; ++i) {
				Gizmos.DrawSphere(opponentDamagePositions[i], 0.05f);
			}
		}

		/// <summary>
		/// Mirrors Start by detaching each handler it attached, so card presenters that outlive
		/// this object hold no reference back to it.
		/// </summary>
		protected void OnDestroy ()
		{
			// Unsubscribe hand card events
			for (var i = 0; i < handCardSlots.Length; i++) {
				handCardSlots [i].Card.DrawAnimationFinishedEvent -=
					FireHandCardDrawAnimationFinishedEvent;
			}

			// Unsubscribe table card events
			for (var i = 0; i < opponentTableCardSlots.Length; i++) {
				opponentTableCardSlots [i].Card.PlayAnimationFinishedEvent -= FireOpponentPlayAnimationFinishedEvent;
			}

			for (var i = 0; i < playerTableCardSlots.Length; i++) {
				playerTableCardSlots [i].Card.PlayAnimationFinishedEvent -= FirePlayerPlayAnimationFinishedEvent;
			}
		}

		/// <summary>
		/// Must run before StartTimer, the Initialize methods, UpdateBattleTime, ShowInfo or
		/// ShowBattleResult, since all of them read _battleController or _endOfBattlePresenter.
		/// Hand cards are not set up here; InitializePlayer does that.
		/// </summary>
		public void SetBattleController (BattleControllerBase controller)
		{
			_battleController = controller;
			_endOfBattlePresenter = _battleController.EndOfBattlePresenter;
			pauseButton.SetBattleController (_battleController);
			speedButton.SetBattleController (_battleController);

			for (var i = 0; i < opponentTableCardSlots.Length; i++) {
				opponentTableCardSlots [i].Card.Init (this, _battleController);
			}

			for (var i = 0; i < playerTableCardSlots.Length; i++) {
				playerTableCardSlots [i].Card.Init (this, _battleController);
			}
		}

		public void StartTimer ()
		{
			startTimer.StartTimer (_battleController);
		}

		/// <summary>
		/// Valid indices run from 0 to Length - 1; with three backgrounds, index 3 logs an error
		/// and leaves the current sprite in place.
		/// </summary>
		public void SetBackgroundIndex (int index)
		{
			if (index < 0 || index >= territoryBackgrounds.Length)
			{
				Debug.LogErrorFormat("The supplied index '{0}' doesn't fit within the array of backgrounds (length {1}).", index, territoryBackgrounds.Length);
				return;
			}

			background.sprite = territoryBackgrounds[index];
		}

		public void SetRandomBackgroundIndex ()
		{
			// Random.Range with int arguments excludes the upper bound, so three backgrounds give
			// 0, 1 or 2. With an empty array it returns 0, which then fails the range check and
			// logs.
			var index = Random.Range(0, territoryBackgrounds.Length);
			SetBackgroundIndex(index);
		}

		/// <summary>
		/// Binds health, energy and hand slots to the controller's player, then builds the stack
		/// display. Textures are loaded before the stack entries are built because GetLargeTexture
		/// only reads the cache and returns null for anything not yet loaded.
		/// </summary>
		public void InitializePlayer ()
		{
			playerHealth.Initialize (_battleController.Player);

			playerEnergy.Initialize (_battleController.Player);

			for (var i = 0; i < handCardSlots.Length; i++) {
				handCardSlots [i].Card.Initialize (_battleController.Player, this);
			}

			LoadLargeTextures (_battleController.Player.Stack);

			var stackEntries = new StackPresenter.StackEntry[_battleController.Player.Stack.Count];

			for (var playerCardIndex = 0; playerCardIndex < stackEntries.Length; playerCardIndex++) {
				var playerCard = _battleController.Player.Stack [playerCardIndex];
				var stackEntry = new StackPresenter.StackEntry {
					card = playerCard,
					frontTexture = GetLargeTexture (playerCard)
				};
				stackEntries [playerCardIndex] = stackEntry;
			}

			stackPresenter.SetData (stackEntries);
		}

		/// <summary>
		/// The opponent has no hand or stack display, so only its bars are bound and its textures
		/// cached for when PlayOpponentCard shows its cards.
		/// </summary>
		public void InitializeOpponent ()
		{
			opponentHealth.Initialize (_battleController.Opponent);

			opponentEnergy.Initialize (_battleController.Opponent);

			LoadLargeTextures (_battleController.Opponent.Stack);
		}

		/// <summary>
		/// Only refreshes the healer's trait icons; heal amounts are shown by ReceiveHeal.
		/// </summary>
		public void UpdateHealMarkers (bool isUserCard, int healerIndex)
		{
			var healerCard = isUserCard ? playerTableCardSlots [healerIndex].Card : opponentTableCardSlots [healerIndex].Card;
			healerCard.UpdateTraitIcons();
		}

		public void UpdateSpecialPowerMarkers (bool isUserCard, int cardIndex)
		{
			var specialPowerUserCard = isUserCard ? playerTableCardSlots [cardIndex].Card : opponentTableCardSlots [cardIndex].Card;
			specialPowerUserCard.UpdateTraitIcons();
		}

		/// <summary>
		/// The side is picked by isUserCard and the slot by cardIndex in that side's table array.
		/// </summary>
		public void UseShield (bool isUserCard, int cardIndex)
		{
			var cardThatUsed = isUserCard ? playerTableCardSlots [cardIndex].Card : opponentTableCardSlots [cardIndex].Card;
			cardThatUsed.UseShield();

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ShieldUsed);
		}

		public void UseRevive (bool isUserCard, int cardIndex)
		{
			var cardThatUsed = isUserCard ? playerTableCardSlots [cardIndex].Card : opponentTableCardSlots [cardIndex].Card;
			cardThatUsed.UseRevive();
		}

		public void SetPlayerTableSlotLocked (int tableIndex, bool locked)
		{
			playerTableCardSlots [tableIndex].SetLocked (locked);
		}

		/// <summary>
		/// Animates the drawn card from the stack's top slot into the hand slot. The callback
		/// captures handIndex, so a later drop on a table slot reports this hand position to
		/// PlayerPlaysCard. The stack display is then rebuilt from the given array before its take
		/// animation plays.
		/// </summary>
		public void PlayerTakesCard (int handIndex, PlayerCard playerCard, PlayerCard[] stack)
		{
			handCardSlots [handIndex].Card.PlayerTakesCard (stackPresenter.TopSlot, playerCard, GetLargeTexture(playerCard), 
				battleCardSlot => PlayerPlaysCard(handIndex, battleCardSlot));

			var stackEntries = new StackPresenter.StackEntry[stack.Length];
			for (var playerCardIndex = 0; playerCardIndex < stackEntries.Length; playerCardIndex++) {
				var stackEntry = new StackPresenter.StackEntry {
					card = stack [playerCardIndex],
					frontTexture = GetLargeTexture (stack [playerCardIndex])
				};
				stackEntries [playerCardIndex] = stackEntry;
			}

			stackPresenter.SetData (stackEntries);
			stackPresenter.PlayTakeCardAnimation ();
		}

		/// <summary>
		/// Moves the given card's display into toIndex, animating from the origin slot's default
		/// position, or clears that slot when card is null. The origin slot is then redrawn from
		/// whatever the model's hand holds at fromIndex when this runs. If the controller has
		/// already swapped the hand, a swap shows both cards in their new places, and a plain move
		/// clears the origin. Each drop callback captures its own slot index.
		/// </summary>
		public void PlayerMovesHandCard (int fromIndex, int toIndex, PlayerCard card)
		{
			var originSlot = handCardSlots [fromIndex];
			var destinationSlot = handCardSlots [toIndex];
			var fromCard = _battleController.Player.Hand [fromIndex];

			if (card == null) {
				destinationSlot.Card.SetData(null, null, null);
			} else {
				destinationSlot.Card.SetData(card, GetLargeTexture(card), battleCardSlot => PlayerPlaysCard(toIndex, battleCardSlot));
				destinationSlot.Card.PlayerMovesCard (originSlot.Card.DefaultPosition);
			}

			if (fromCard == null) { // Reset origin slot
				originSlot.Card.SetData(null, null, null);
			} else {
				originSlot.Card.SetData(fromCard, GetLargeTexture(fromCard), battleCardSlot => PlayerPlaysCard(fromIndex, battleCardSlot));
			}
		}

		/// <summary>
		/// The table slot shows the played card and the hand slot gets its played-card handling;
		/// the opponent version has no hand slot to update.
		/// </summary>
		public void PlayPlayerCard (int handIndex, int tableIndex, BattleCard card, bool cardCanAttack)
		{
			playerTableCardSlots [tableIndex].Card.PlayCard (card, GetLargeTexture(card), cardCanAttack);
			handCardSlots [handIndex].Card.PlayCard ();
		}

		public void PlayOpponentCard (int handIndex, int tableIndex, BattleCard card, bool cardCanAttack)
		{
			opponentTableCardSlots [tableIndex].Card.PlayCard (card, GetLargeTexture(card), cardCanAttack);
		}

		public void BattleSlotTaken(int handIndex)
		{
			handCardSlots [handIndex].Card.BattleSlotTaken ();
		}

		#region battle action

		#region getter

		/// <summary>
		/// Matches on OriginalCard by reference, checking the player's table before the opponent's,
		/// and returns null if no table card wraps the given card.
		/// </summary>
		public BattleCardPresenter GetTableCardPresenter (PlayerCard card)
		{
			for (var i = 0; i < playerTableCardSlots.Length; i++) {
				var battleCardSlot = playerTableCardSlots [i];
				if (battleCardSlot.Card.Card != null && ReferenceEquals (battleCardSlot.Card.Card.OriginalCard, card)) {
					return battleCardSlot.Card;
				}
			}

			for (var i = 0; i < opponentTableCardSlots.Length; i++) {
				var battleCardSlot = opponentTableCardSlots [i];
				if (battleCardSlot.Card.Card != null && ReferenceEquals (battleCardSlot.Card.Card.OriginalCard, card)) {
					return battleCardSlot.Card;
				}
			}

			return null;
		}

		public BattleCardSlot GetPlayerTableSlot (int index)
		{
			return playerTableCardSlots [index];
		}

		public BattleCardSlot GetOpponentTableSlot (int index)
		{
			return opponentTableCardSlots[index];
		}

		/// <summary>
		/// Unlike GetTableCardPresenter, this compares the hand presenter's card itself by
		/// reference, not an OriginalCard.
		/// </summary>
		public HandCardPresenter GetHandCardPresenter (PlayerCard card)
		{
			for (var i = 0; i < handCardSlots.Length; i++) {
				var handCardSlot = handCardSlots [i];
				if (handCardSlot.Card.Card != null && ReferenceEquals (handCardSlot.Card.Card, card)) {
					return handCardSlot.Card;
				}
			}

			return null;
		}

		#endregion

		public void InsufficientEnergy (int handIndex)
		{
			handCardSlots [handIndex].Card.InsufficientEnergy ();
		}

		/// <summary>
		/// Picks the health routine by side. Delay is zero, so the routine's wait is skipped and
		/// the damage shows in the frame this is called. Column selects where on the health bar the
		/// hit is shown.
		/// </summary>
		public void PlayerTakesDamage (BattlePlayer player, float damage, int column)
		{
			if (player.IsPlayer)
			{
				StartCoroutine(PlayerLosingHealthRoutine(damage, 0f, column));
			}
			else
			{
				StartCoroutine(OpponentLosingHealthRoutine(damage, 0f, column));
			}
		}

		/// <summary>
		/// Swoosh runs from the target-side slot at slotIndex to that side's damage position at the
		/// same index.
		/// </summary>
		public void ShowRampageAttack (BattlePlayer targetPlayer, int slotIndex)
		{
			var slots = targetPlayer.IsPlayer ? playerTableCardSlots : opponentTableCardSlots;
			var damagePositions = targetPlayer.IsPlayer ? playerDamagePositions : opponentDamagePositions;

			var card = slots [slotIndex];
			var to = damagePositions [slotIndex];

			DoAttack (card.transform.position, to, rampageSwooshColor);
		}

		public void ReceivePlayerHealth (BattlePlayer player)
		{
			var healthbar = (player.IsPlayer) ? playerHealth : opponentHealth;
			healthbar.OnHealthAdded();

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ReviveUsed);
		}

		public void RemovePlayerEnergy (BattlePlayer player)
		{
			var energyBar = (player.IsPlayer) ? playerEnergy : opponentEnergy;
			energyBar.OnEnergyDecreased ();

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Drain);
		}

		public void EnergizePlayed()
		{
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Energize);
		}

		/// <summary>
		/// The attacker comes from the acting player's side and the target from the opposite side
		/// at targetIndex. If the target slot is empty or its card is dead, the swoosh goes to the
		/// fixed damage position for that column, turned from battleRoot local space into world
		/// space; otherwise it goes to the living card.
		/// </summary>
		public void DoDamage (BattlePlayer player, int index, int targetIndex)
		{
			var attackingPlayer = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			var targetPlayer = (player.IsPlayer) ? opponentTableCardSlots [targetIndex] : playerTableCardSlots [targetIndex];
			var targetCard = targetPlayer.Card.Card;

			if (targetCard == null || targetCard.IsDead) {
				var to = player.IsPlayer ? opponentDamagePositions [targetIndex] : playerDamagePositions [targetIndex];
				to = battleRoot.transform.TransformPoint (to);

				attackingPlayer.Card.DoDamageAnimation ();
				DoAttack (attackingPlayer.transform.position, to, attackSwooshColor);
			} else {
				attackingPlayer.Card.DoDamageAnimation ();
				DoAttack (attackingPlayer.transform.position, targetPlayer.Card.transform.position, attackSwooshColor);
			}
		}

		/// <summary>
		/// Same targeting as DoDamage, drawn with the poison colour.
		/// </summary>
		public void DoPoisonDamage (BattlePlayer player, int index, int targetIndex)
		{
			var attackingPlayer = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			var targetPlayer = (player.IsPlayer) ? opponentTableCardSlots [targetIndex] : playerTableCardSlots [targetIndex];
			var targetCard = targetPlayer.Card.Card;

			if (targetCard == null || targetCard.IsDead) {
				var to = player.IsPlayer ? opponentDamagePositions [targetIndex] : playerDamagePositions [targetIndex];
				to = battleRoot.transform.TransformPoint (to);

				attackingPlayer.Card.DoDamageAnimation ();
				DoAttack (attackingPlayer.transform.position, to, poisonSwooshColor);
			} else {
				attackingPlayer.Card.DoDamageAnimation ();
				DoAttack (attackingPlayer.transform.position, targetPlayer.Card.transform.position, poisonSwooshColor);
			}
		}

		/// <summary>
		/// Same targeting as DoDamage, but the striking card plays its strike-back animation and
		/// the swoosh uses the strike-back colour.
		/// </summary>
		public void DoStrikeBackDamage (BattlePlayer fromPlayer, int fromIndex, int toIndex)
		{
			var attackingPlayer = fromPlayer.IsPlayer ? playerTableCardSlots [fromIndex] : opponentTableCardSlots [fromIndex];
			var targetPlayer = (fromPlayer.IsPlayer) ? opponentTableCardSlots [toIndex] : playerTableCardSlots [toIndex];
			var targetCard = targetPlayer.Card.Card;

			if (targetCard == null || targetCard.IsDead) {
				var to = fromPlayer.IsPlayer ? opponentDamagePositions [toIndex] : playerDamagePositions [toIndex];
				to = battleRoot.transform.TransformPoint (to);

				attackingPlayer.Card.DoStrikeBackAnimation ();
				DoAttack (attackingPlayer.transform.position, to, strikeBackSwooshColor);
			} else {
				attackingPlayer.Card.DoStrikeBackAnimation ();
				DoAttack (attackingPlayer.transform.position, targetPlayer.Card.transform.position, strikeBackSwooshColor);
			}
		}

		/// <summary>
		/// These per-card relays choose the table array by player.IsPlayer and pass the value
		/// straight to the card presenter at index.
		/// </summary>
		public void TakeDamage (BattlePlayer player, int index, float damage)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.TakeDamage (damage);
		}

		public void KillCard (BattlePlayer player, int index)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.KillCard ();
		}

		public void ReceiveHeal (BattlePlayer player, int index, float healAmount)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.ReceiveHeal (healAmount);
		}

		public void ReceiveStun (BattlePlayer player, int index, float duration)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.ReceiveStun (duration);
		}

		public void ReceivePoison (BattlePlayer player, int index, float duration)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.ReceivePoison (duration);
		}

		public void ReceiveRecurringEffect (BattlePlayer player, int index, CardProperties.Trait trait)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.ReceiveRecurringEffect (trait);
		}

		/// <summary>
		/// The direction is the signed slot offset: a healer at 2 healing slot 3 gives 1, healing
		/// slot 1 gives -1.
		/// </summary>
		public void GiveHeal (BattlePlayer player, int index, int toIndex)
		{
			var card = player.IsPlayer ? playerTableCardSlots [index] : opponentTableCardSlots [index];
			card.Card.GiveHeal ((CardProperties.Direction)(toIndex - index));

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.HealUsed);
		}

		#endregion

		/// <summary>
		/// Both paths end by calling BattleEndAnimationEnded on the controller; a timeout first
		/// waits for the time's-up banner, otherwise there is a fixed one-second pause.
		/// </summary>
		public void BattleEnded (BattleResult result)
		{
			if (result.BattleTimedOut) {
				StartCoroutine (CoEndBattleAfterTimeOut ());
			} else {
				StartCoroutine (CoEndBattleAfterDelay ());
			}
		}

		/// <summary>
		/// Both energy bars get their increase handling and the timer text is refreshed.
		/// </summary>
		public void UpdateUI ()
		{
			playerEnergy.OnEnergyIncreased();

			opponentEnergy.OnEnergyIncreased();

			UpdateBattleTime();
		}

		/// <summary>
		/// An infinite time shows the localized infinity symbol; otherwise seconds are cut to a
		/// whole number, so 12.7 shows as 12.
		/// </summary>
		public void UpdateBattleTime ()
		{
			var seconds = _battleController.BattleSecondsLeft;
			if (float.IsInfinity (seconds)) {
				IXBERO.Localization.TextLocalizer.SetOriginalText (timing, IXBERO.Localization.Localization.Key ("positive_infinity_symbol"), true, true);
			} else {
				IXBERO.Localization.TextLocalizer.SetOriginalText (timing, IXBERO.Localization.Localization.Integer ((int)seconds), true, false);
			}
		}

		public void ShowBattleTime (bool active)
		{
			timing.gameObject.SetActive (active);
		}

		public void ShowTimesUp ()
		{
			timesUp.SetActive (true);
		}

		/// <summary>
		/// Turning off the physics raycaster stops pointer hits on battle objects. Drags in
		/// progress are aborted so a card held by the pointer is not left mid-drag when input comes
		/// back.
		/// </summary>
		public void SetInteractionEnabled (bool enabled)
		{
			physicsRaycaster.enabled = enabled;
			if (!enabled) {
				for (var i = 0; i < handCardSlots.Length; i++) {
					handCardSlots [i].Card.AbortDrag ();
				}
			}
		}

		/// <summary>
		/// Hides the battle UI and board and hands the scene data to the end-of-battle presenter.
		/// The background is tinted by outcome, and on defeat its shader progress goes from the 1
		/// set in Start to 0.
		/// </summary>
		public void ShowBattleResult (EndOfBattleSceneData sceneData)
		{
			var playerWon = sceneData.BattleResult.PlayerWon;

			uiRoot.SetActive (false);
			battleRoot.SetActive (false);
			_endOfBattlePresenter.Show(sceneData);
			background.color = (playerWon) ? victoryBackgroundColor : defeatBackgroundColor;
			if (!playerWon) {
				background.material.SetFloat (BackgroundMaterialProgressName, 0f);
			}
		}

		public void ShowInfo(PlayerCard card)
		{
			// No info alert opens when the controller forbids it or another alert is already up.
			if (!_battleController.MayShowCardInfoAlert || IXBERO.AlertSystem.AlertController.Instance.IsAlertShowing()) return;

			IXBERO.AlertSystem.AlertController.Instance.Show<CardInfoAlert>(alert =>
			{
				alert.Init(card.Properties, card.Level);
				// The battle is paused right after the alert opens and resumed by the alert's
				// hidden event, so closing the alert is what restarts play.
				alert.AddOnHiddenEvent(_ => _battleController.Play());
			});

			_battleController.Pause();
		}

		/// <summary>
		/// Returns null with a warning when the card's texture was not loaded by LoadLargeTextures
		/// first.
		/// </summary>
		private Texture GetLargeTexture (ICard card)
		{
			if (!_cardTextures.ContainsKey(card.Properties.SpriteIdentifier))
			{
				Debug.LogWarningFormat ("Card Texture for '{0}' could not be found in the card texture dictionary.", card.Properties.SpriteIdentifier);
				return null;
			}

			return _cardTextures[card.Properties.SpriteIdentifier];
		}

		/// <summary>
		/// Adds each sprite identifier once, so cards sharing art and repeated calls cost nothing
		/// extra. A null texture is logged and skipped, leaving the key absent, so a later call
		/// tries it again.
		/// </summary>
		private void LoadLargeTextures(List<PlayerCard> cards)
		{
			foreach (var card in cards)
			{
				if (!_cardTextures.ContainsKey(card.Properties.SpriteIdentifier))
				{
					var texture = RootController.Instance.CardSpriteLoadingController.GetCardFullSprite(card.Properties.SpriteIdentifier).texture;
					if (texture == null)
					{
						Debug.LogWarningFormat("Unable to get large texture for '{0}'", card.Properties.SpriteIdentifier);
						continue;
					}

					_cardTextures.Add(card.Properties.SpriteIdentifier, texture);
				}
			}
		}

		/// <summary>
		/// Array.IndexOf gives -1 for a slot outside the player's table array, such as an opponent
		/// slot; that drop is logged and not sent to the controller.
		/// </summary>
		private void PlayerPlaysCard (int handIndex, BattleCardSlot battleCardSlot)
		{
			var tableIndex = Array.IndexOf (playerTableCardSlots, battleCardSlot);
			if (tableIndex == -1) {
				Debug.LogWarning ("A Hand Card was dropped on a Battle Card Slot that doesn't belong to the Player.");
				return;
			}

			_battleController.PlayerPlaysCard (handIndex, tableIndex);
		}

		private IEnumerator CoEndBattleAfterDelay ()
		{
			yield return new WaitForSeconds (1f);
			_battleController.BattleEndAnimationEnded ();
		}

		/// <summary>
		/// Shows the banner, waits four seconds, then polls once per frame until layer 0 of its
		/// animator is in the Done state. Only after that is the banner hidden and the controller
		/// told that the end animation finished.
		/// </summary>
		private IEnumerator CoEndBattleAfterTimeOut ()
		{
			var animator = timesUp.GetComponent<Animator> ();
			timesUp.SetActive (true);
			yield return new WaitForSeconds(4f);

			while (animator.GetCurrentAnimatorStateInfo (0).shortNameHash != DoneStateNameHash) {
				yield return null;
			}

			timesUp.SetActive (false);

			_battleController.BattleEndAnimationEnded ();
		}

		#region attack effects

		/// <summary>
		/// Each call creates a new effect instance from the prefab. If the prefab lacks
		/// AttackEffectPresenter, the instance is destroyed at once and nothing plays.
		/// </summary>
		public void DoAttack (Vector3 origin, Vector3 target, Color swooshColor)
		{
			var attackEffect = Instantiate (attackEffectPrefab);
			var effectPresenter = attackEffect.GetComponent<AttackEffectPresenter> ();
			if (effectPresenter == null) {
				Debug.LogErrorFormat ("The prefab doesn't have a component of type {0}, so I can't play the attack effect.", typeof(MELROREN.Effects.AttackEffectPresenter));
				Destroy (attackEffect);
				return;
			}

			effectPresenter.Play (origin, target, swooshColor);
		}

		#endregion

		/// <summary>
		/// Damage is cut to an int for the health bar, so 7.9 shows as 7, while the vignette gets
		/// the full float.
		/// </summary>
		private IEnumerator PlayerLosingHealthRoutine (float damage, float delay, int column)
		{
			if (delay > 0f && !Mathf.Approximately (delay, 0f)) {
				yield return new WaitForSeconds (delay);
			}

			playerHealth.OnDamageTaken ((int) damage, column);
			playerHealthVignet.TakeDamage (damage);
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.PlayerIsHit);
		}

		/// <summary>
		/// Same as the player routine without the vignette, which exists only for the player.
		/// </summary>
		private IEnumerator OpponentLosingHealthRoutine (float damage, float delay, int column)
		{
			if (delay > 0f && !Mathf.Approximately (delay, 0f)) {
				yield return new WaitForSeconds (delay);
			}

			opponentHealth.OnDamageTaken ((int) damage, column);

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.PlayerIsHit);
		}

		/// <summary>
		/// Name of the background shader's float property, set to 1 in Start and 0 on defeat.
		/// </summary>
		private const string BackgroundMaterialProgressName = "_Progress";
		private const int CountDownSeconds = 5;

		#endregion
	}
}
