/*
 * Moves the RectTransform's anchored position away from its rest position in proportion to device
 * motion, easing toward the target every frame. Awake records the rest position and a per-axis
 * magnitude; the coroutine reads accelerometer or gyro input, turns it into an offset target and
 * smooth-damps toward it. OnDisable stops any running coroutines on this component.
 */
using System.Collections;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// Adds a slight parallax motion to the component's RectTransform that saturates based on the device's rotation.
    /// </summary>
    [ExecuteInEditMode]
    public class ParallaxFromDeviceTilt : MonoBehaviour
    {
        /// <summary>
        /// The magnitude of the parallax effect that is essentially a translation in x and y in the component's anchored position.
        /// </summary>
        [SerializeField] private float magnitude = -30.0f;

        private RectTransform _rectTransform;

        private Vector2 _originalPosition = Vector2.zero;
        private Vector2 _parallaxMagnitude = Vector2.zero;
        private Vector2 _positionVelocity = Vector2.zero;

        /// <summary>
        /// acc selects accelerometer input and is checked before gyro; when both are false the
        /// coroutine ends on its first step.
        /// </summary>
        private bool acc = false;
        private bool gyro = false;

        protected void Awake()
        {
            _rectTransform = transform as RectTransform;
            _originalPosition = _rectTransform.anchoredPosition;
            // The same magnitude is used on x and y, so with the default -30 a full unit of input
            // shifts the element 30 units the opposite way.
            _parallaxMagnitude = Vector2.one * magnitude;
        }

        protected void OnEnable()
        {
        }

        protected void OnDisable()
        {
            StopAllCoroutines();
        }

        protected IEnumerator CoDoParallax()
        {
            if (!acc && !gyro)
            {
                yield break;
            }

            var rotVector = Vector3.zero;

            while (true)
            {
                if (acc)
                {
                    rotVector = Vector3.ClampMagnitude(Input.acceleration, 1f);
                }
                else if (gyro)
                {
                    var rotationRate = Input.gyro.rotationRate;
                    // The scaled rotation rate is added to the previous rotVector and the sum is
                    // clamped to length 1, so the offset builds up from rotation speed over frames
                    // rather than reading an absolute tilt.
                    rotationRate /= 45;
                    rotVector = Vector3.ClampMagnitude(rotVector + new Vector3(rotationRate.y, -rotationRate.x, rotationRate.y), 1f);
                }

                // The per-axis product of magnitude and rotVector is added to the rest position,
                // with z dropped; rotVector (0.5, -0.2) and magnitude -30 give an offset of (-15,
                // 6).
                var target = (Vector2)Vector3.Scale(_parallaxMagnitude, rotVector) + _originalPosition;
                // Smoothing time is 0.05 s with no speed cap; _positionVelocity is a field so the
                // easing velocity carries over from frame to frame.
                var current = Vector2.SmoothDamp(_rectTransform.anchoredPosition, target, ref _positionVelocity, 0.05f, float.PositiveInfinity, Time.deltaTime);

                _rectTransform.anchoredPosition = current;

                yield return null;
            }
        }
    }
}
