/*
 * Drives the Image's alpha from a curve that repeats every period, counting from when the
 * component was last enabled, and sets the alpha to zero on disable so the glow disappears.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Animation
{
    /// <summary>
    /// Lets an image glow: its alpha follows the curve, over and over, while enabled.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ImageGlowAnimation : MonoBehaviour
    {
        [SerializeField] private AnimationCurve glowCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField] private float periodInSeconds = 1f;

        private Image _image;
        private float _startTime;

        private void Awake()
        {
            _image = GetComponent<Image>();
        }

        private void OnEnable()
        {
            _startTime = Time.time;
        }

        private void Update()
        {
            // Mathf.Repeat wraps the elapsed time into [0, period). With a period of 2, five
            // seconds after enabling the curve is read at 1 / 2 = 0.5. periodInSeconds must be
            // above zero because it is the divisor.
            SetAlpha(glowCurve.Evaluate(Mathf.Repeat(Time.time - _startTime, periodInSeconds) / periodInSeconds));
        }

        private void OnDisable()
        {
            SetAlpha(0);
        }

        private void SetAlpha(float alpha)
        {
            var color = _image.color;
            color.a = alpha;
            _image.color = color;
        }
    }
}
