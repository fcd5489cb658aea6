using System;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
    /// <inheritdoc />
    /// <remarks>
    /// This class is different from <see cref="T:MELROREN.UI.ProgressBarImageFill" />, because it tries to fill a certain rect depending on the set progress value. This class often requires a little bit of tinkering and tweaking the setup because it is really easy for the width and height aspect ratio to break while using this.
    /// </remarks>
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class ProgressBar : UIBehaviour
    {
        [Serializable]
        public class Padding
        {
            public float start;
            public float end;

            public float Total
            {
                get { return start + end; }
            }
        }

        [SerializeField] private TextMeshProUGUI text;

        [SerializeField] private RectTransform fill;

        [SerializeField] private Padding padding;

        [Space(8.0f)] [SerializeField] [Range(0f, 1f)] private float progress;

        public float Progress
        {
            get { return progress; }

            set
            {
                progress = value;
                UpdateFill();
            }
        }

        private RectTransform _fill;

        private RectTransform _rectTransform;

        private DrivenRectTransformTracker _drivenTracker = new DrivenRectTransformTracker();

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateFill();
        }

        /// <summary>
        /// Sets progress and the texts for the progress bar.
        /// If the maximum is 0 or negative, then print a LogWarning and
        /// estimate the maximum based on progress.
        /// </summary>
        /// <param name="current">Current progress.</param>
        /// <param name="max">Maximum progress.</param>
        public void SetProgress(int current, int max)
        {
            if (max <= 0)
            {
                Debug.LogWarningFormat("Setting invalid maximum progress {0}", max);
                max = current > 0 ? current : 1;
            }

            SetText(Localization.Format(Localization.Key("progress"), Localization.Integer(current), Localization.Integer(max)));
            Progress = Mathf.Clamp01(current / (float)max);
        }

        public void SetText(Localization.RawString text)
        {
            if (this.text != null)
            {
                TextLocalizer.SetOriginalText(this.text, text);
            }
        }

        private void UpdateFill()
        {
            if (_fill != fill)
            {
                _fill = fill;
                UpdateAnchors();
                UpdatePivot();
                UpdateDrivenProperties();
            }

            if (_fill == null)
            {
                return;
            }

            if (_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }

            var paddingStartSizeDeccount = padding.start / _rectTransform.rect.width;
            var paddingEndSizeDeccount = padding.end / _rectTransform.rect.width;

            var pWithPadding = Progress * (1 - (paddingStartSizeDeccount + paddingEndSizeDeccount)) + paddingStartSizeDeccount;
            var p = -(1f - pWithPadding);

            _fill.sizeDelta = new Vector2(_rectTransform.rect.width * p, 0);
        }

        private void UpdateAnchors()
        {
            if (_fill != fill)
            {
                _fill = fill;
                UpdateDrivenProperties();
            }

            if (_fill == null)
            {
                return;
            }

            _fill.anchorMin = Vector2.zero;
            _fill.anchorMax = Vector2.one;
            _fill.anchoredPosition = Vector2.zero;
        }

        private void UpdatePivot()
        {
            if (_fill != fill)
            {
                _fill = fill;
                UpdateDrivenProperties();
            }

            if (_fill == null)
            {
                return;
            }

            _fill.pivot = new Vector2(0, 0.5f);
        }

        private void UpdateDrivenProperties()
        {
            _drivenTracker.Clear();

            if (_fill != null)
            {
                _drivenTracker.Add(this, _fill, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta | DrivenTransformProperties.Pivot);
            }
        }
    }
}
