/*
 * Drives an Image's fill amount from a 0 to 1 progress value, mapping in-between values into a
 * padded sub-range. Setting Progress clamps it and refreshes the view, and enabling refreshes it
 * too. UpdateView is virtual and FillImage exposes the image, so subclasses can change the
 * mapping. Each refresh logs a warning while the image is not of the Filled type.
 */
using System;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <inheritdoc />
    /// <summary>
    /// This class is different from <see cref="T:MELROREN.UI.ProgressBar"/>, as it simply animates the fill amount of the underlying <see cref="T:UnityEngine.UI.Image"/>. This class is often very simple to use.
    /// </summary>
    public class ProgressBarImageFill : UIBehaviour
    {
        /// <summary>
        /// Start and End are fractions of the fill range held back at each end; exact progress
        /// values of 0 and 1 ignore them.
        /// </summary>
        [Serializable]
        public class Padding
        {
            public float Start;
            public float End;
        }

        [SerializeField] private Image fillImage;

        [SerializeField] [Range(0, 1)] private float progress;

        [SerializeField] [Space(8f)] private Padding progressPadding;

        public float Progress
        {
            get { return progress; }

            set
            {
                progress = Mathf.Clamp01(value);
                UpdateView();
            }
        }

        protected Image FillImage
        {
            get { return fillImage; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateView();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected virtual void UpdateView()
        {
            if (fillImage == null)
            {
                return;
            }

            WarnIfNecessary();

            // Exact ends skip the padding, so an empty bar is fully empty and a complete bar fully
            // filled.
            if (progress == 1)
            {
                fillImage.fillAmount = 1;
            }
            else if (progress == 0)
            {
                fillImage.fillAmount = 0;
            }
            else
            {
                var useableEnd = 1f - progressPadding.End;
                // For example Start 0.1, End 0.2 and progress 0.5 give a usable end of 0.8 and a
                // fill of 0.1 + 0.5 * 0.7 = 0.45.
                fillImage.fillAmount = progressPadding.Start + progress * (useableEnd - progressPadding.Start); // Lerp from start to end in 0 to 1.
            }
        }

        private void WarnIfNecessary()
        {
            if (fillImage == null)
            {
                return;
            }

            if (fillImage.type != Image.Type.Filled)
            {
                Debug.LogWarningFormat("The type of fill image is {0}. It should be {1} for the progress bar to work.", fillImage.type, Image.Type.Filled);
            }
        }
    }
}
