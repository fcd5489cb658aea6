/*
 * Pops up a damage or heal number. OnDamageTaken cancels any running display and writes the
 * localized signed amount. It then shows the object and starts a coroutine that plays the
 * animation and hides the object after the configured duration.
 */
namespace Assets.Scripts.MELROREN.Battle
{
    using System.Collections;
    using IXBERO.Localization;
    using TMPro;
    using UnityEngine;

    public class DamageTakenPresenter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI damageText;

        [SerializeField]
        private Animation damageTakenAnimation;

        [SerializeField]
        private float takeDamageDurationInSeconds = 1.0f;

        private IEnumerator _takeDamageCoroutine;

        /// <summary>
        /// Callers can read this to wait exactly as long as the number stays on screen.
        /// </summary>
        public float TakeDamageDurationInSeconds
        {
            get { return takeDamageDurationInSeconds; }
        }

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void OnDamageTaken(int damage, bool healed = false)
        {
            // Cancelling first makes each new hit restart the timer, so an older coroutine cannot
            // hide a newer number early.
            StopTakeDamageRoutine();
            TextLocalizer.SetOriginalText(damageText,
                Localization.Format(healed ? Localization.Key("plus") : Localization.Key("minus"), Localization.Integer(damage)), true,
                true);

            gameObject.SetActive(true);
            StartCoroutine(_takeDamageCoroutine = TakeDamageAnimation());
        }

        private void StopTakeDamageRoutine()
        {
            gameObject.SetActive(false);
            if (_takeDamageCoroutine != null)
            {
                StopCoroutine(_takeDamageCoroutine);
            }
        }

        private IEnumerator TakeDamageAnimation()
        {
            damageTakenAnimation.Play();
            yield return new WaitForSeconds(takeDamageDurationInSeconds);
            gameObject.SetActive(false);
        }
    }
}
