/*
 * Draws a player's health as three overlaid bar transforms (fill, drain, heal) whose x scale is
 * current health divided by max health, with a number label and a heart-beat animator for low
 * health. Initialize stores the player and starts an intro that grows every bar from zero.
 * OnDamageTaken and OnHealthAdded stop any running bar coroutine, then start one that snaps some
 * bars to the new width and eases one bar toward it. The coroutine handles live in fields so the
 * next event can cancel the previous tween before a new one writes the same transforms. Initialize
 * has to run first, since every other path reads _player.
 */
using MELROREN.Model;
using TMPro;
using UnityEngine;
using System.Collections;
using Assets.Scripts.MELROREN.Battle;
using IXBERO.Localization;

namespace MELROREN.Battle
{
    public class HealthBarPresenter : MonoBehaviour
    {
        private const string ShakeTrigger = "Shake";
        private const float InitializeAnimationDuration = 2f;
        private const float HealAnimationDuraction = 1f;

        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Transform barFill;
        [SerializeField] private Transform barDrain;
        [SerializeField] private Transform barHeal;
        [SerializeField] private AnimationCurve takeDamageCurve;

        [SerializeField] private DamageTakenPresenter[] damageTakenPresenters;

        [SerializeField] private ParticleSystem reviveParticles;

        /// <summary>
        /// Health fractions at or below these pick the slow or fast beat; the fast one is tested
        /// first, so with the defaults a fraction of 0.05 beats fast and 0.15 beats slow.
        /// </summary>
        [SerializeField] private float slowBeatHealthThreshold = 0.2f;
        [SerializeField] private float fastBeatHealthThreshold = 0.1f;

        [SerializeField, Header("Heart Icon")] private Animator heartBeatAnimation;

        [SerializeField, Header("Optional"), Tooltip("Set to 'None' to disable the shake animation.")] private Animator shakeAnimation;

        private BattlePlayer _player;
        /// <summary>
        /// Handles of the running coroutines, kept so StopCoroutine can cancel exactly that
        /// instance when a newer event arrives.
        /// </summary>
        private IEnumerator _takeDamageAnimationCoroutine;
        private IEnumerator _healAnimationCoroutine;
        private IEnumerator _initializeAnimation;


        public void Initialize(BattlePlayer player)
        {
            _player = player;
            UpdateHeartBeat();
            // Keeping the handle lets damage and heal events cancel the intro; otherwise its loop
            // would keep overwriting the bars with intro values after a real change.
            StartCoroutine(_initializeAnimation = InitializeAnimation(_player.CurrentHealth/_player.MaxHealth));
            for(int i = 0; i < damageTakenPresenters.Length; i++)
            {
                damageTakenPresenters[i].Initialize();
            }
        }

        public void OnDamageTaken(int damage, int column)
        {
            StopInitializeAnimation();
            if(column < 0 || column >= damageTakenPresenters.Length)
            {
                Debug.LogWarningFormat("A healthbar is taking damage in the non-existing attack column {0}, only {1} attack columns are defined", column, this.damageTakenPresenters.Length);
                // An out-of-range column is logged and clamped to the nearest valid index: column
                // 5 with three presenters uses index 2, and column -1 uses index 0.
                column = Mathf.Max(0, Mathf.Min(column, this.damageTakenPresenters.Length - 1));
            }
            DamageTakenPresenter damagePresenter = this.damageTakenPresenters[column];
            damagePresenter.OnDamageTaken(damage);

            // Both other tweens are stopped because each writes bar scales; the new tween's length
            // comes from the chosen column's presenter.
            StopHealRoutine();
            StopTakeDamageRoutine();
            StartCoroutine(this._takeDamageAnimationCoroutine = TakeDamageAnimation(damagePresenter.TakeDamageDurationInSeconds));

            UpdateHeartBeat();
            if(shakeAnimation != null)
            {
                shakeAnimation.SetTrigger(ShakeTrigger);
            }
        }
        
        public void OnHealthAdded()
        {
            UpdateHeartBeat();
            reviveParticles.Play();
            StopHealRoutine();
            StopTakeDamageRoutine();
            StopInitializeAnimation();
            StartCoroutine(this._healAnimationCoroutine = HealAnimation(HealAnimationDuraction));
        }

        /// <summary>
        /// Exactly one of the three triggers is set and the other two are reset, so a trigger left
        /// pending by an earlier call cannot fire after the state changes.
        /// </summary>
        private void UpdateHeartBeat()
        {
            if(this.heartBeatAnimation != null)
            {
                float percentage = _player.CurrentHealth/_player.MaxHealth;

                if(percentage <= fastBeatHealthThreshold)
                {
                    this.heartBeatAnimation.SetTrigger("FastBeat");
                    this.heartBeatAnimation.ResetTrigger("NoBeat");
                    this.heartBeatAnimation.ResetTrigger("SlowBeat");
                }
                else if(percentage <= slowBeatHealthThreshold)
                {
                    this.heartBeatAnimation.SetTrigger("SlowBeat");
                    this.heartBeatAnimation.ResetTrigger("NoBeat");
                    this.heartBeatAnimation.ResetTrigger("FastBeat");
                }
                else
                {
                    this.heartBeatAnimation.SetTrigger("NoBeat");
                    this.heartBeatAnimation.ResetTrigger("SlowBeat");
                    this.heartBeatAnimation.ResetTrigger("FastBeat");
                }
            }
        }

        /// <summary>
        /// The value is truncated before formatting, so 37.8 health shows as 37.
        /// </summary>
        private void UpdateHealth(float currentHealth)
        {
            TextLocalizer.SetOriginalText(text, Localization.Integer((int)currentHealth));
        }
        

        private void StopTakeDamageRoutine()
        {
            if(this._takeDamageAnimationCoroutine != null)
            {
                StopCoroutine(this._takeDamageAnimationCoroutine);
                this._takeDamageAnimationCoroutine = null;
            }
        }

        private void StopHealRoutine()
        {
            if(this._healAnimationCoroutine != null)
            {
                StopCoroutine(this._healAnimationCoroutine);
                this._healAnimationCoroutine = null;
            }
        }

        private void StopInitializeAnimation()
        {
            if(this._initializeAnimation != null)
            {
                StopCoroutine(this._initializeAnimation);
            }
        }

        
        /// <summary>
        /// Fill and heal jump to the new width at once, while drain starts at its current width and
        /// shrinks to the new one over the given time, leaving the lost health visible as a drain
        /// strip. For example, going from 0.8 to 0.5, fill shows 0.5 immediately and drain slides
        /// from 0.8 to 0.5.
        /// </summary>
        private IEnumerator TakeDamageAnimation(float takeDamageDurationInSeconds)
        {
            Vector3 sourceScale = this.barDrain.transform.localScale;
            Vector3 destinationScale = new Vector3(_player.CurrentHealth/_player.MaxHealth, 1,1); //value = go down to which point

            barFill.transform.localScale = destinationScale;
            barHeal.transform.localScale = destinationScale;
            UpdateHealth(_player.CurrentHealth);

            float elapsedTime = 0; 
            while(elapsedTime < takeDamageDurationInSeconds)
            {
                elapsedTime += Time.deltaTime; // increment it
                float percentage = elapsedTime / takeDamageDurationInSeconds; 
                Vector3 scale = this.barDrain.transform.localScale;
                scale.x = Mathf.Lerp(sourceScale.x, destinationScale.x, this.takeDamageCurve.Evaluate(percentage));
                this.barDrain.transform.localScale = scale;
                yield return null;
            }

            // The last frame's curve sample need not land exactly on the target, so drain is set
            // to fill's width to end aligned.
            Vector3 finishedScale = this.barDrain.transform.localScale;
            finishedScale.x = this.barFill.transform.localScale.x; 
            this.barDrain.transform.localScale = finishedScale;
 
            this._takeDamageAnimationCoroutine = null;
        }

        /// <summary>
        /// Mirror of the damage tween: heal and drain jump to the new width, and fill grows from
        /// heal's previous width. For example, going from 0.4 to 0.7, heal shows 0.7 at once and
        /// fill rises from 0.4 to 0.7 over one second.
        /// </summary>
        private IEnumerator HealAnimation(float healDurationInSeconds)
        {
            Vector3 sourceScale = barHeal.transform.localScale; // the value that the sorce starts from - what it is now 
            Vector3 destinationScale = new Vector3(_player.CurrentHealth/_player.MaxHealth, 1,1);

            this.barHeal.transform.localScale = destinationScale;
            this.barDrain.transform.localScale = destinationScale;
            UpdateHealth(_player.CurrentHealth);
 
            float elapsedTime = 0;
            while(elapsedTime < healDurationInSeconds)
            {
                elapsedTime += Time.deltaTime; // increment it
                float percentage = elapsedTime / healDurationInSeconds; 
                Vector3 scale = this.barFill.transform.localScale;
                scale.x = Mathf.Lerp(sourceScale.x, destinationScale.x, this.takeDamageCurve.Evaluate(percentage));
                this.barFill.transform.localScale = scale;
                yield return null;
            }

            Vector3 finishedScale = this.barFill.transform.localScale;
            finishedScale.x = this.barHeal.transform.localScale.x; 
            this.barFill.transform.localScale = finishedScale;
            this._healAnimationCoroutine = null;
        }

        /// <summary>
        /// Shows an empty bar and a 0 label for two seconds, then grows all three bars together
        /// over two more seconds up to the given fraction.
        /// </summary>
        private IEnumerator InitializeAnimation(float healthPercentage)
        {
            Vector3 scale = barFill.localScale;
            scale.x = 0f;
            barFill.localScale = scale;
            barHeal.localScale = scale;
            barDrain.localScale = scale;
            UpdateHealth(0);
            yield return new WaitForSeconds(InitializeAnimationDuration);
            
            float time = 0;
            while(time < InitializeAnimationDuration)
            {
                time += Time.deltaTime;
                // Time progress is scaled by the target fraction, so with a target of 0.75 the
                // bars reach 0.375 after one second and 0.75 at two; the clamp keeps the scale
                // within 0 to 1.
                float percentage = Mathf.Clamp01(time / InitializeAnimationDuration * healthPercentage);
                scale.x = percentage;
                barFill.localScale = scale;
                barHeal.localScale = scale;
                barDrain.localScale = scale;
                UpdateHealth(_player.CurrentHealth*percentage);
                yield return null;
            }

            // The loop ends on whichever frame passes two seconds, so bars and label are set to
            // their exact final values here.
            scale.x = healthPercentage;
            barFill.localScale = scale;
            barHeal.localScale = scale;
            barDrain.localScale = scale;
            UpdateHealth(_player.CurrentHealth);
        }
    }
}
