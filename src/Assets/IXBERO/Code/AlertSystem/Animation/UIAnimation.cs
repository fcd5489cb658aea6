using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace IXBERO.AlertSystem.Animation
{
    /// <summary>
    /// A keyed animation of a CanvasGroup's alpha along a curve. It plays from the beginning when enabled, backwards when
    /// Reverse is set, and fires AnimationCompletedEvent once it is complete, disabling itself.
    /// </summary>
    public class UIAnimation : MonoBehaviour
    {
        public delegate void AnimationEventHandler(UIAnimation animation);

        public event AnimationEventHandler AnimationCompletedEvent;

        [SerializeField]
        private string key;

        [SerializeField]
        private float duration;

        [SerializeField]
        private CanvasGroup target;

        [SerializeField]
        private AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        private float _time;

        public string Key { get { return key; } }

        public float Duration { get { return duration; } }

        public bool Reverse { get; set; }

        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Returns the animations in the GameObject and its children whose key matches the regular expression as a whole.
        /// </summary>
        public static UIAnimation[] GetAllAnimations(GameObject gameObject, string keyRegex)
        {
            var regex = new Regex("^(?:" + keyRegex + ")$");
            return gameObject.GetComponentsInChildren<UIAnimation>(true).Where(animation => regex.IsMatch(animation.Key)).ToArray();
        }

        public static UIAnimation GetAnimation(GameObject gameObject, string key)
        {
            return gameObject.GetComponentsInChildren<UIAnimation>(true).FirstOrDefault(animation => animation.Key == key);
        }

        public void ResetToBegin()
        {
            _time = 0f;
            IsCompleted = false;
            Apply();
        }

        public void SkipToEnd()
        {
            _time = duration;
            Apply();
            Complete();
        }

        private void OnEnable()
        {
            ResetToBegin();
        }

        private void Update()
        {
            if (IsCompleted)
            {
                return;
            }

            _time += Time.deltaTime;
            Apply();

            if (_time >= duration)
            {
                Complete();
            }
        }

        private void Apply()
        {
            if (target != null)
            {
                float progress = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
                target.alpha = curve.Evaluate(Reverse ? 1f - progress : progress);
            }
        }

        private void Complete()
        {
            IsCompleted = true;
            enabled = false;
            if (AnimationCompletedEvent != null)
            {
                AnimationCompletedEvent(this);
            }
        }
    }
}
