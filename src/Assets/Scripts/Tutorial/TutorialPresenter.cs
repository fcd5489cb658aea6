using System;
using IXBERO.Localization;
using MELROREN.Audio;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;

namespace MELROREN.Tutorial
{
    /// <summary>
    /// The tutorial overlay of a scene: a text box, a pointer, a highlight frame, the badges of the scene's buttons and a
    /// screen-wide click catcher (its button calls OnScreenClicked). Texts and pointers go to the scene's anchors, which are
    /// found by their GameObject's name.
    /// </summary>
    public class TutorialPresenter : MonoBehaviourSingleton<TutorialPresenter>
    {
        public struct HighlighRect
        {
            public Rect rect;
        }

        [SerializeField] private RectTransform root;
        [SerializeField] private GameObject screenClickCatcher;
        [SerializeField] private RectTransform textBox;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private GameObject inkDrops;
        [SerializeField] private RectTransform pointer;
        [SerializeField] private RectTransform highlight;
        [SerializeField] private RectTransform[] anchors;
        [SerializeField] private GameObject[] badges;

        private Vector3 _textBoxDefaultPosition;
        private Action _onClick;

        protected override void Awake()
        {
            base.Awake();
            _textBoxDefaultPosition = textBox.position;
            HideTexts(true);
            HidePointers();
            HideHighlights();
            SetScreenClickEnabled(false);
        }

        /// <summary>
        /// Shows a text at an anchor, or in the center when anchorId is null. The ink drops behind it appear with it when
        /// showInkDrops is set; otherwise those of an earlier text go when autoHideInkDrops is set.
        /// </summary>
        public void ShowText(Localization.RawString message, string anchorId, bool playSound, bool showInkDrops, bool autoHideInkDrops)
        {
            textBox.position = anchorId == null ? _textBoxDefaultPosition : GetAnchor(anchorId).position;
            text.SetOriginalText(message);
            textBox.gameObject.SetActive(true);
            if (showInkDrops || autoHideInkDrops)
                inkDrops.SetActive(showInkDrops);
            if (playSound)
                AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.TutorialStart);
        }

        public void HideTexts(bool hideInkDrops)
        {
            textBox.gameObject.SetActive(false);
            if (hideInkDrops)
                inkDrops.SetActive(false);
        }

        public void PointAt(string anchorId)
        {
            pointer.position = GetAnchor(anchorId).position;
            pointer.gameObject.SetActive(true);
        }

        public void HidePointers()
        {
            pointer.gameObject.SetActive(false);
        }

        public void HighlightRect(HighlighRect highlightRect)
        {
            highlight.localPosition = highlightRect.rect.center;
            highlight.sizeDelta = highlightRect.rect.size;
            highlight.gameObject.SetActive(true);
        }

        public void HideHighlights()
        {
            highlight.gameObject.SetActive(false);
        }

        /// <summary>
        /// A world rect in the overlay's own coordinates, as HighlightRect takes it.
        /// </summary>
        public Rect GetLocalRect(Rect worldRect)
        {
            Vector3 min = root.InverseTransformPoint(worldRect.min);
            Vector3 max = root.InverseTransformPoint(worldRect.max);
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        public void ShowBadge(string badgeId, bool show)
        {
            Array.Find(badges, badge => badge.name == badgeId).SetActive(show);
        }

        /// <summary>
        /// While enabled, the overlay catches every click on the screen, so the scene below gets none.
        /// </summary>
        public void SetScreenClickEnabled(bool enabled)
        {
            screenClickCatcher.SetActive(enabled);
        }

        /// <summary>
        /// Runs the action on the next click on the screen.
        /// </summary>
        public void RunOnClick(Action action)
        {
            _onClick = action;
        }

        public void OnScreenClicked()
        {
            var action = _onClick;
            _onClick = null;
            EventTools.Fire(action);
        }

        private RectTransform GetAnchor(string anchorId)
        {
            return Array.Find(anchors, anchor => anchor.name == anchorId);
        }
    }
}
