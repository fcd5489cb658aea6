using System;
using System.Collections;
using IXBERO.Localization;
using MELROREN.Audio;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    ///     Can be used to animate a change of a value by incrementing a (count up) text field while simultaneously decrementing another (count down) text field containing the old value.
    /// </summary>
    /// <remarks>
    ///     For example:
    ///         showing 3 on the down text field and 0 on the up text field representing the trophies (0) changing from 3 to 0.
    /// </remarks>
    public class NumberChangeAnimator : MonoBehaviour
    {
        private const float Epsilon = 0.000001f;

        [SerializeField]
        [RangedTooltip("The count progress: 0 means the count down and count up value are at their start values, 1 means the entire amount is subtracted from the count down value and added to the count up value.", 0.0f, 1.0f)]
        private float progress;

        [SerializeField]
        [Tooltip("The text field where the count down value must be displayed. Set to null to ignore the count down value.")]
        private GameObject countDownField;

        [SerializeField]
        [Tooltip("The text field where the count up value must be displayed. Set to null to ignore the count up value.")]
        private GameObject countUpField;

        [Tooltip("The l10n key used for formatting the count down value. Leave empty to only show the count down value.")]
        [SerializeField]
        [DelayedAttribute]
        private string countDownTranslationKey;

        [SerializeField]
        [DelayedAttribute]
        [Tooltip("The l10n key used for formatting the count up value. Leave empty to only show the count up value.")]
        private string countUpTranslationKey;

        [SerializeField]
        [Tooltip("Whether or not the count down text must be cleared if the respective value is zero.")]
        private bool removeCountDownOnZero = true;

        [SerializeField]
        [Tooltip("Whether or not the count up text must be cleared if the respective value is zero.")]
        private bool removeCountUpOnZero = false;

        [SerializeField]
        [Tooltip("Whether or not to play a sound")]
        private bool playSound = false;

        [SerializeField]
        [Tooltip("The sound that will loop while progressing between 0 and 1")]
        private AudioPlayer.Clip clip = AudioPlayer.Clip.NumberChangePling;

        [SerializeField]
        [Tooltip("How to represent the count down and up values.")]
        private ValueType type;

        private float _delta = -3f;

        private int _floatDecimals = 2;

        private float _countDownStartValue = -3f;

        private float _countUpStartValue;

        private float _prevProgress;

        private bool _isPlayingAudio;

        /// <summary>
        ///     The animation progress. 0 means the start state, 1 means the end state. By default, the count down field will decrease and the count up field will increase.
        /// </summary>
        public float Progress
        {
            get { return progress; }
            set { progress = Mathf.Clamp01(value); }
        }

        /// <summary>
        ///     Changing the value type will update the count up and count down fields automatically.
        /// </summary>
        public ValueType Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    UpdateTexts();
                }
            }
        }

        /// <summary>
        ///     Decimals shown in case <see cref="Type" /> is <see cref="ValueType.Float" />. Ranging from 0 to 10.
        /// </summary>
        public int FloatDecimals
        {
            get { return _floatDecimals; }
            set
            {
                if (_floatDecimals != value)
                {
                    _floatDecimals = Mathf.Clamp(value, 0, 10);
                    UpdateTexts();
                }
            }
        }

        public GameObject CountUpField
        {
            get { return countUpField; }
        }

        public GameObject CountDownField
        {
            get { return countDownField; }
        }

        private void Awake()
        {
            _prevProgress = float.NaN;
        }

        private void Update()
        {
            TriggerProgressUpdate();
        }

        private void OnDisable()
        {
            PlayAudio(false);
        }

        private void OnDestroy()
        {
            PlayAudio(false);
        }

        /// <summary>
        ///     Will set the value of the count up text field when <see cref="Progress" /> is 1.
        /// </summary>
        /// <param name="amount">The amount that will be subtracted from the count down value and added to the count up value when <see cref="Progress" /> is 1.</param>
        /// <param name="addTo">The start value of the count up text field when <see cref="Progress" /> is 0.</param>
        /// <remarks>
        ///     <see cref="Progress" /> will be reset to 0 and will start counting when <see cref="Animate" /> is called.
        /// </remarks>
        public void SetNumberChange(float amount, float addTo)
        {
            SetNumberChange(amount, amount, addTo);
        }

        /// <summary>
        ///     Will set the values of the count down and count up text fields when <see cref="Progress" /> is 1.
        /// </summary>
        /// <param name="amount">The amount that will be subtracted from the count down value and added to the count up value when <see cref="Progress" /> is 1.</param>
        /// <param name="subtractFrom">The start value of the count down text field when <see cref="Progress" /> is 0.</param>
        /// <param name="addTo">The start value of the count up text field when <see cref="Progress" /> is 0.</param>
        /// <remarks>
        ///     <see cref="Progress" /> will be reset to 0 and will start counting when <see cref="Animate" /> is called.
        /// </remarks>
        public void SetNumberChange(float amount, float subtractFrom, float addTo)
        {
            ResetProgressTo(0f);

            _delta = amount;
            _countDownStartValue = subtractFrom;
            _countUpStartValue = addTo;

            TriggerProgressUpdate();
        }

        /// <summary>
        ///     Sets the value of the count up text field and a zero count down value, with no count animation.
        /// </summary>
        /// <param name="value">The value of the count up text field.</param>
        /// <remarks>
        ///     <see cref="Progress" /> will be reset to 1 but will not animate. To do so, you have to set <see cref="Progress" /> to a value lesser than 1 and call <see cref="Animate" />.
        /// </remarks>
        public void SetNumber(float value)
        {
            SetNumberChange(0f, 0f, value);
            ResetProgressTo(1f);
        }

        /// <summary>
        ///     Increments or decrements <see cref="Progress" /> over time from 0 to 1, with a linear or customized easing animation.
        /// </summary>
        /// <param name="duration">The time in seconds over which the animation should play.</param>
        /// <param name="curve">An optional AnimationCurve used to ease the progress value over time.<br /><i>It is not recommended to use AnimationCurves that bounce, oscillate or somehow go outside the 0 - 1 range.</i></param>
        /// <remarks>
        ///     Note that this method is a coroutine that must be started inside a running MonoBehaviour.
        /// </remarks>
        public IEnumerator Animate(float duration, AnimationCurve curve = null)
        {
            if (duration <= 0)
            {
                Progress = 1f;
                yield break;
            }

            if (curve == null)
            {
                curve = AnimationCurve.Linear(0, 0, 1, 1);
            }

            var startTime = Time.time;
            var timeDelta = 0f;

            while (timeDelta < duration)
            {
                var lerpTime = curve.Evaluate(timeDelta / duration);

                Progress = Mathf.Lerp(0, 1, lerpTime);

                yield return null;

                timeDelta = Time.time - startTime;
            }

            Progress = 1f;
        }

        /// <summary>
        ///     Calculates the new text of the count up and count down text fields based on <see cref="Progress" />. This method checks if the progress was changed since last frame.
        /// </summary>
        /// <returns>
        ///     Whether or not the progress was changed since last frame.
        /// </returns>
        public bool TriggerProgressUpdate()
        {
            if (_prevProgress != progress)
            {
                OnProgressChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Sets <see cref="_prevProgress" /> to NaN and <see cref="Progress" /> to <i>value</i>. As a result, <see cref="TriggerProgressUpdate" /> will recalculate the new text of the count up and count down text fields.
        /// </summary>
        /// <param name="value">The new value of <see cref="Progress" />.</param>
        private void ResetProgressTo(float value)
        {
            _prevProgress = float.NaN;
            Progress = value;
        }

        private void OnProgressChanged()
        {
            if (playSound)
            {
                PlayAudio(progress > Epsilon && progress < 0.999999f);
            }
            else if (_isPlayingAudio)
            {
                PlayAudio(false);
            }

            _prevProgress = progress;

            UpdateTexts();
        }

        private void PlayAudio(bool shouldPlay)
        {
            if (_isPlayingAudio != shouldPlay)
            {
                if (shouldPlay)
                {
                    MonoBehaviourSingleton<AudioPlayer>.DoWith(player => player.StartLooping(clip));
                }
                else
                {
                    MonoBehaviourSingleton<AudioPlayer>.DoWith(player => player.StopLooping(clip));
                }

                _isPlayingAudio = shouldPlay;
            }
        }

        private void UpdateTexts()
        {
            var amount = _delta * progress;

            var countDown = _countDownStartValue - amount;
            var countUp = _countUpStartValue + amount;

            SetText(countDownField, countDownTranslationKey, countDown, removeCountDownOnZero);
            SetText(countUpField, countUpTranslationKey, countUp, removeCountUpOnZero);
        }

        private void SetText(GameObject field, string key, float value, bool removeOnZero)
        {
            if (field != null)
            {
                var format = FormatValue(key, value, removeOnZero);

                TextLocalizer.SetOriginalText(field, format);
            }
        }

        private Localization.RawString FormatValue(string key, float value, bool removeOnZero)
        {
            if (removeOnZero && Mathf.Abs(value) < Epsilon)
            {
                return Localization.Literal(" "); // Not a normal space. Otherwise, the Text component will evaluate the empty string to not being dirty anymore.
            }

            Localization.RawString itemToBeFormatted = null;

            switch (type)
            {
                case ValueType.Integer:
                    itemToBeFormatted = Localization.Integer(Mathf.RoundToInt(value));
                    break;
                case ValueType.Float:
                    itemToBeFormatted = Localization.Float(value, FloatDecimals);
                    break;
                case ValueType.TimeSpan:
                    itemToBeFormatted = Localization.TimeSpan(System.TimeSpan.FromMinutes(value));
                    break;
            }

            if (string.IsNullOrEmpty(key))
            {
                return itemToBeFormatted;
            }

            return Localization.Format(Localization.Key(key), itemToBeFormatted);
        }


        public enum ValueType
        {
            Integer,
            Float,
            TimeSpan
        }
    }
}
