using MELROREN.Effects;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Battle
{
    public class HealthVignet : MonoBehaviour
    {
        [SerializeField] private CanvasGroupFader fadeAnimation;
        [SerializeField] private RawImage vignetImage;

        [SerializeField] private float fiftyPercentAlphaDamage = 200;

        private CanvasGroup _canvasGroup;

        private void Start()
        {
            _canvasGroup = this.fadeAnimation.GetComponent<CanvasGroup>();
            this.fadeAnimation.gameObject.SetActive(false);
            this.fadeAnimation.FadeInCompletedEvent += FadeDone;
        }

        private void OnDestroy()
        {
            this.fadeAnimation.FadeInCompletedEvent -= FadeDone;
        }

        public void TakeDamage(float damage)
        {
            // We want to fade to a higher opacity than the previous one, so set the alpha of the vignet image to the current one
            var color = this.vignetImage.color;
            float oldAlpha = this._canvasGroup.alpha * color.a;
            float newAlpha = damage / (this.fiftyPercentAlphaDamage + damage);
            color.a = newAlpha;
            this.vignetImage.color = color;

            this.fadeAnimation.gameObject.SetActive(true);

            // Now adjust the a bit the alpha of the starting key
            var keys = this.fadeAnimation.Curve.keys;
            keys[0].value = oldAlpha / newAlpha;
            this.fadeAnimation.Curve.keys = keys;

            this.fadeAnimation.FadeIn();
        }

        public void FadeDone(CanvasGroupFader sender)
        {
            sender.gameObject.SetActive(false);
        }
    }
}
