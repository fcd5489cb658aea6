/*
 * Displays one card in a table slot and plays its battle animations. PlayCard loads a BattleCard
 * and its wide texture into the 3D presenters, health bar, health text and trait icons. KillCard
 * plays the death animation, then clears the data so the card object hides. Each frame Update
 * shades the card by deploy or attack-cooldown progress and fires the anticipation trigger just
 * before that timer completes, which DoDamageAnimation pairs with. Damage, heal, stun, kill and
 * play-card animations keep their coroutine in a field, so a later call can stop one and run its
 * end handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.MELROREN.Battle;
using IXBERO.Localization;
using MELROREN.Audio;
using MELROREN.Controller;
using MELROREN.Effects;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.UI;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Constants = MELROREN.Constants;

namespace MELROREN.Battle.Card {
	public class BattleCardPresenter : MonoBehaviour, IPointerClickHandler {
		/// <summary>
		/// These must match the trigger parameter names in the Animator controller; ResetAnimation
		/// clears all five.
		/// </summary>
		private const string PlayCardTrigger = "PlayCard";
		private const string TakeDamageTrigger = "TakeDamage";
		private const string DoDamageTrigger = "DoDamage";
		private const string KillCardTrigger = "KillCard";
		private const string AnticipateAttackTrigger = "AnticipateAttack";
		/// <summary>
		/// How long before the deploy or attack timer completes the anticipation trigger fires.
		/// </summary>
		private const float AnticipateAttackAnimationSeconds = 0.5f;

		public event Action<BattleCardPresenter> PlayAnimationFinishedEvent;

		public void FirePlayAnimationFinishedEvent() {
			EventTools.Fire(PlayAnimationFinishedEvent, this);
		}

		[SerializeField, Header("Common")] private Generic3DCardPresenter cardPresenter;
		[SerializeField] private Generic3DCardPresenter dissolvingCardPresenter;
		/// <summary>
		/// Its material at index 1 drives the GrayscaleShader created in Awake, so the renderer
		/// needs at least two materials.
		/// </summary>
		[SerializeField] private MeshRenderer grayScaleImage;

		[SerializeField] private Animator animator;

		[SerializeField] private BattleCardFx vfx;

		[SerializeField]
		private float takeDamageDurationInSeconds = 1;

		/// <summary>
		/// The take-damage coroutine runs until the longer of this and takeDamageDurationInSeconds
		/// has passed.
		/// </summary>
		[SerializeField] private float takeDamageColorDuration = 1;
		[SerializeField, Header("Take Damage Parameters")] private AnimationCurve takeDamageCurve;
		[SerializeField] private AnimationCurve takeDamageColorCurve;
		[SerializeField] private Color takeDamageColor = Color.red;

		/// <summary>
		/// PlayCardAnimation, which raises PlayAnimationFinishedEvent, only starts from PlayCard
		/// when this is true.
		/// </summary>
		[SerializeField, Header("playAnimation")]
		private bool performPlayAnimation = false;

		[SerializeField] private float playAnimationDuration = 0.25f;
		[SerializeField] private AnimationCurve playAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		[SerializeField] private WiggleElement wiggleElement;

		[SerializeField] private GameObject cardObject;

		[SerializeField, Header("Wide")] private DamageTakenPresenter damageTakenPresenter;
		[SerializeField] private DamageTakenPresenter healReceivedPresenter;
		[SerializeField, Space(4)] private Image healthBarGreen;
		[SerializeField] private Image healthBarRed;
		[SerializeField] private TextMeshProUGUI healthText;

		[SerializeField, Space(4)]
		private TraitIconController traitIcons;

		public BattleCard Card { get; private set; }

		public TraitIconController TraitIcons {
			get { return traitIcons; }
		}

		/// <summary>
		/// Copied from cardCanAttack in PlayCard; while false, Update neither shades progress nor
		/// fires anticipation.
		/// </summary>
		private bool _attackTimerRunning = true;

		private BattlePresenter _battlePresenter;
		private BattleControllerBase _battleController;

		/// <summary>
		/// Captured in Start and restored by SetData, so animator offsets from a previous card
		/// don't carry over.
		/// </summary>
		private Vector3 _defaultAnimatorPosition;
		private Quaternion _defaultAnimatorRotation;
		private Vector3 _defaultAnimatorScale;

		private GrayscaleShader _grayscaleShader;

		/// <summary>
		/// Each field holds its running routine's enumerator; a non-null value tells
		/// StopIfNecessary there is something to stop.
		/// </summary>
		private IEnumerator _receiveHealAnimationCoroutine;
		private IEnumerator _takeDamageAnimationCoroutine;
		private IEnumerator _killCardAnimationCoroutine;
		private IEnumerator _playCardCoroutine;
		private IEnumerator _stunAnimation;

		/// <summary>
		/// Sent as the mirrored flag to every vfx call and as the opponent flag to the trait icons;
		/// set by LookLikeOpponentCard.
		/// </summary>
		private bool _isOpponentCard = false;

		/// <summary>
		/// Lets the anticipation trigger fire once per timer until DoDamageAnimation or
		/// ResetAnimation clears it.
		/// </summary>
		private bool _anticipatingAttack;

		#region MonoBehaviour

		private void Awake() {
			_grayscaleShader = new GrayscaleShader(grayScaleImage.materials[1]);
		}

		protected void Start() {
			InitAnimatorTransformValues();
			_grayscaleShader.SetOffsets(Constants.CardFullpriteRect);
			_grayscaleShader.SetDarken(true);
			// The card object stays hidden until SetData receives a card.
			cardObject.SetActive(false);
		}

		private void InitAnimatorTransformValues() {
			_defaultAnimatorPosition = animator.transform.position;
			_defaultAnimatorRotation = animator.transform.rotation;
			_defaultAnimatorScale = animator.transform.localScale;
		}

		protected void Update() {
			// An empty slot or a card that can't attack skips all timer work.
			if (Card == null || !_attackTimerRunning) {
				return;
			}
			// Shading updates even while paused so the fill stays current; only anticipation waits
			// for unpause.
			_grayscaleShader.SetProgress(IsDeploying() ? GetDeployTimerAmount() : GetAttackTimerAmount());

			if (_battleController.IsPaused) {
				return;
			}
			// With a 2 s deployment and 1.5 s passed, shading is 0.75 and 0.5 s remain, which
			// meets the lead time and fires the trigger. After deployment the same check runs
			// against the attack cooldown.
			var targetSeconds =
				IsDeploying() ? Card.DeploymentDurationInSeconds : Card.AttackCooldownDurationInSeconds;
			var passedSeconds = IsDeploying() ? Card.SecondsSinceDeployment : Card.SecondsSinceLastAttack;
			var secondsUntilTargetSeconds = targetSeconds - passedSeconds;
			
			if (!_anticipatingAttack && secondsUntilTargetSeconds <= AnticipateAttackAnimationSeconds) {
				_anticipatingAttack = true;
				animator.SetTrigger(AnticipateAttackTrigger);
			}
		}

		#endregion
		
		/// <summary>
		/// Must run before a card is played, since Update reads the controller and OnPointerClick
		/// the presenter.
		/// </summary>
		public void Init(BattlePresenter presenter, BattleControllerBase controller) {
			_battlePresenter = presenter;
			_battleController = controller;
		}

		public void LookLikeOpponentCard() {
			_isOpponentCard = true;
		}

		public void PlayCard(BattleCard card, Texture wideTexture, bool cardCanAttack) {
			// All running routines stop first. The kill routine must stop before SetData, because
			// its end handler calls SetData(null); left running, it would later clear the new
			// card.
			StopDamageRoutineIfNecessary();
			StopReceiveHealRoutineIfNecessary();
			StopStunRoutineIfNecessary();
			StopKillRoutineIfNecessary();
			StopPlayCardRoutineIfNecessary();

			SetData(card, wideTexture);

			_attackTimerRunning = cardCanAttack;

			ResetAnimation();
			animator.SetTrigger(PlayCardTrigger);

			if (performPlayAnimation) {
				// Keeping the enumerator lets a later PlayCard stop this slide.
				StartCoroutine(_playCardCoroutine = PlayCardAnimation());
			}

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved);
		}

		/// <summary>
		/// Reads CurrentHealth, so the model must already have lost the health; the text updates at
		/// once while the bar animates. The cast truncates, so 12.7 damage shows 12.
		/// </summary>
		public void TakeDamage(float damage) {
			StopDamageRoutineIfNecessary();
			healthText.SetOriginalText(Localization.Integer((int)Card.CurrentHealth));
			damageTakenPresenter.OnDamageTaken((int)damage, false);
			StartCoroutine(_takeDamageAnimationCoroutine = TakeDamageAnimation());
			animator.SetTrigger(TakeDamageTrigger);
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardIsHit);
		}

		public void DoDamageAnimation() {
			// DoDamage only follows a fired anticipation trigger, keeping the two animator states
			// paired; the attack sound plays either way.
			if (_anticipatingAttack) {
				_anticipatingAttack = false;
				animator.SetTrigger(DoDamageTrigger);
			}
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardAttack);
		}

		public void DoStrikeBackAnimation() {
			vfx.ReceiveImpactEffect(CardProperties.Trait.StrikeBack, _isOpponentCard);
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardAttack);
		}

		public void KillCard() {
			// Damage, heal and stun routines stop and pending triggers clear so only the kill
			// trigger is queued; after the death time the data is cleared.
			StopDamageRoutineIfNecessary();
			StopReceiveHealRoutineIfNecessary();
			StopStunRoutineIfNecessary();
			ResetAnimation();
			animator.SetTrigger(KillCardTrigger);
			vfx.Kill();
			StartCoroutine(_killCardAnimationCoroutine = KillCardAnimation());
		}

		public void UseShield() {
			vfx.ReceiveImpactEffect(CardProperties.Trait.Shield, _isOpponentCard);
		}

		public void UseRevive() {
			vfx.ReceiveImpactEffect(CardProperties.Trait.Revive, _isOpponentCard);
		}

		public void ReceiveHeal(float healAmount) {
			// Health must already include the heal; the bars jump to the new ratio and the heal
			// number hides after 1.2 s.
			vfx.ReceiveImpactEffect(CardProperties.Trait.Heal, _isOpponentCard);
			StopReceiveHealRoutineIfNecessary();
			healReceivedPresenter.OnDamageTaken((int)healAmount, true);
			ResetHealthBar();
			StartCoroutine(_receiveHealAnimationCoroutine = ReceiveHealAnimation());
		}

		public void ReceiveStun(float duration) {
			// A new stun first ends the previous one, including its stun VFX, so the wiggle
			// periods don't overlap.
			StopStunRoutineIfNecessary();
			StartCoroutine(_stunAnimation = EnableForSeconds(wiggleElement, duration));
			vfx.ReceiveStun(duration, _isOpponentCard);
		}

		public void ReceivePoison(float duration) {
			vfx.ReceivePoison(duration, _isOpponentCard);
		}

		public void ReceiveRecurringEffect(CardProperties.Trait trait) {
			vfx.ReceiveRecurringEffect(trait, _isOpponentCard);
		}

		/// <summary>
		/// Clearing triggers stops one queued by an earlier event from firing after the next state
		/// starts.
		/// </summary>
		private void ResetAnimation() {
			animator.ResetTrigger(DoDamageTrigger);
			animator.ResetTrigger(TakeDamageTrigger);
			animator.ResetTrigger(AnticipateAttackTrigger);
			animator.ResetTrigger(KillCardTrigger);
			animator.ResetTrigger(PlayCardTrigger);
			_anticipatingAttack = false;
		}
			
		public void GiveHeal(CardProperties.Direction direction) {
			vfx.GiveHeal(direction);
		}

		public void UpdateTraitIcons() {
			// The trait list goes through RemoveClaimedPower before the icons refresh, as in
			// SetData.
			List<CardProperties.Trait> actualTraits = Card.OriginalCard.Traits;
			Card.RemoveClaimedPower(actualTraits);
			traitIcons.UpdateTraitIcons(actualTraits);
		}

		private void SetData(BattleCard data, Texture wideTexture) {
			Card = data;
			// A null card hides the object and returns after the resets, leaving bars and icons
			// untouched.
			cardObject.SetActive(data != null);
			ResetAnimatorTransform();
			ResetAnimation();
			if (data == null) {
				return;
			}

			ResetHealthBar();
			damageTakenPresenter.gameObject.SetActive(false);
			healReceivedPresenter.gameObject.SetActive(false);

			cardPresenter.SetCard(Card.Properties, wideTexture);
			dissolvingCardPresenter.SetCard(Card.Properties, wideTexture);
			// Non-player cards get inverted progress shading.
			_grayscaleShader.SetInverted(!data.IsPlayerCard);
			healthText.SetOriginalText(Localization.Integer((int)Card.CurrentHealth));

			List<CardProperties.Trait> actualTraits = Card.OriginalCard.Traits;
			Card.RemoveClaimedPower(actualTraits);

			traitIcons.Initialize(Card.Properties, Card.Level, _isOpponentCard);
		}

		public void OnPointerClick(PointerEventData eventData) {
			// Clicks on an empty slot or a dead card do nothing.
			if (Card != null && !Card.IsDead) {
				_battlePresenter.ShowInfo(Card.OriginalCard);
			}
		}

		private void ResetHealthBar() {
			// Both bars get the same x scale; 30 of 120 health gives 0.25.
			float ratio = Card.CurrentHealth / Card.MaxHealth;
			healthBarGreen.transform.localScale = new Vector3(ratio, 1, 1);
			healthBarRed.transform.localScale = new Vector3(ratio, 1, 1);

			healthText.SetOriginalText(Localization.Integer((int)Card.CurrentHealth));
		}

		private void ResetAnimatorTransform() {
			animator.transform.position = _defaultAnimatorPosition;
			animator.transform.rotation = _defaultAnimatorRotation;
			animator.transform.localScale = _defaultAnimatorScale;
		}

		private bool IsDeploying() {
			// Deployment lasts until SecondsSinceDeployment reaches DeploymentDurationInSeconds;
			// after that the attack cooldown drives shading.
			return Card.SecondsSinceDeployment < Card.DeploymentDurationInSeconds;
		}

		private float GetDeployTimerAmount() {
			return Card.SecondsSinceDeployment / Card.DeploymentDurationInSeconds;
		}

		private float GetAttackTimerAmount() {
			return Card.SecondsSinceLastAttack / Card.AttackCooldownDurationInSeconds;
		}

		private IEnumerator ReceiveHealAnimation() {
			yield return new WaitForSeconds(1.2f);
			EndOfReceiveHealRoutine();
		}

		private IEnumerator TakeDamageAnimation() {
			// Green jumps to the new health while red eases from its old scale, showing the lost
			// part. With red at 0.8 and 60 of 100 health, green becomes 0.6 and red lerps from 0.8
			// to 0.6, while the tint blends from white toward takeDamageColor.
			float sourceScale = healthBarRed.transform.localScale.x;
			float destinationScale = Card.CurrentHealth /
			                         Card.MaxHealth;
			healthBarGreen.transform.localScale = new Vector3(destinationScale, 1, 1);
			float elapsedTime = 0;
			while (elapsedTime < takeDamageDurationInSeconds || elapsedTime < takeDamageColorDuration) {
				elapsedTime += Time.deltaTime;
				float barTime = elapsedTime / takeDamageDurationInSeconds;
				float colorTime = elapsedTime / takeDamageColorDuration;
				healthBarRed.transform.localScale = new Vector3(
					Mathf.Lerp(sourceScale, destinationScale, takeDamageCurve.Evaluate(barTime)), 1, 1);
				cardPresenter.SetColor(Color.Lerp(Color.white, takeDamageColor,
					takeDamageColorCurve.Evaluate(colorTime)));
				yield return null;
			}

			// The final snap matches red to green and resets the tint, whatever value the curves
			// ended on.
			healthBarRed.transform.localScale = healthBarGreen.transform.localScale;
			cardPresenter.SetColor(Color.white);

			EndOfTakeDamageRoutine();
		}

		private IEnumerator KillCardAnimation() {
			yield return new WaitForSeconds(Constants.BattleCardDeathAnimationTimeInSeconds);
			EndOfKillCardRoutine();
		}

		private IEnumerator PlayCardAnimation() {
			// The slide starts 2 units up and halfway toward x = 0, so a slot at x = 4 starts at x
			// = 2.
			Vector3 start = transform.position + Vector3.up * 2 + Vector3.left * transform.position.x * 0.5f;
			Vector3 end = transform.position;

			Vector3 diff = end - start;

			float startTime = Time.time;
			float endTime = startTime + playAnimationDuration;
			// The slide isn't gated by the controller's pause flag.
			while (Time.time < endTime) {
				float t = (Time.time - startTime) / (endTime - startTime);
				transform.position = start + playAnimationCurve.Evaluate(t) * diff;
				yield return null;
			}

			transform.position = end;

			FirePlayAnimationFinishedEvent();
		}

		/// <summary>
		/// Used for the stun wiggle: enables the component for the duration, then disables it.
		/// </summary>
		private IEnumerator EnableForSeconds(MonoBehaviour component, float duration) {
			component.enabled = true;
			yield return new WaitForSeconds(duration);
			component.enabled = false;
		}

		/// <summary>
		/// Damage, heal and kill routines call their end handler on finishing; StopIfNecessary
		/// calls it when one is cut short.
		/// </summary>
		private void EndOfTakeDamageRoutine() {
			_takeDamageAnimationCoroutine = null;
			damageTakenPresenter.gameObject.SetActive(false);
		}

		private void EndOfReceiveHealRoutine() {
			_receiveHealAnimationCoroutine = null;
			healReceivedPresenter.gameObject.SetActive(false);
		}

		private void EndOfStunAnimationRoutine() {
			_stunAnimation = null;
			wiggleElement.enabled = false;
			vfx.StopStun();
		}

		private void EndOfKillCardRoutine() {
			_killCardAnimationCoroutine = null;
			SetData(null, null);
		}

		private void StopDamageRoutineIfNecessary() {
			StopIfNecessary(_takeDamageAnimationCoroutine, EndOfTakeDamageRoutine);
		}

		private void StopReceiveHealRoutineIfNecessary() {
			StopIfNecessary(_receiveHealAnimationCoroutine, EndOfReceiveHealRoutine);
		}

		private void StopStunRoutineIfNecessary() {
			StopIfNecessary(_stunAnimation, EndOfStunAnimationRoutine);
		}

		private void StopKillRoutineIfNecessary() {
			StopIfNecessary(_killCardAnimationCoroutine, EndOfKillCardRoutine);
		}

		private void StopPlayCardRoutineIfNecessary() {
			// The slide has no end handler, so stopping it just halts the movement.
			StopIfNecessary(_playCardCoroutine);
		}

		/// <summary>
		/// Running the end handler after stopping resets fields and visibility as if the routine
		/// had completed.
		/// </summary>
		private void StopIfNecessary(IEnumerator coroutine, Action onStopCoroutine = null) {
			if (coroutine != null) {
				StopCoroutine(coroutine);
				EventTools.Fire(onStopCoroutine);
			}
		}
	}
}
