/*
 * Presents one map territory. Its name comes from a localization key, its checkpoint presenters
 * receive data by position from TerritoryData, and path presenters are spawned between
 * neighbouring checkpoints. The highlight alpha is set directly or faded by a coroutine that the
 * caller runs. Clicks go to MapViewDirector, which must be assigned before any click arrives.
 */
using System;
using System.Collections;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI.WorldMap
{
    /// <summary>
    /// A territory of the world map: its area, its name, its checkpoints with the paths between them, and a highlight
    /// that shows while the map is focused on it. A click on it goes to the map's director.
    /// </summary>
    public class TerritoryPresenter : UIBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private PolygonCollider2D polygonCollider;
        [SerializeField]
        private CanvasGroup childCanvasGroup;
        [SerializeField]
        private TextMeshProUGUI nameText;

        [SerializeField]
        private CheckpointPathPresenter pathPrefab;

        [SerializeField, Header("Focus")]
        private CanvasGroup highlightGroup;
        [SerializeField]
        private float fadeDuration = 0.5f;

        private string _territoryNameKey;

        public int Index { get; set; }

        public string TerritoryNameKey
        {
            get
            {
                return _territoryNameKey;
            }
            set
            {
                _territoryNameKey = value;
                // The setter localizes and writes the name at once, so nameText must be assigned
                // before the first set.
                nameText.SetOriginalText(Localization.Key(value));
            }
        }

        public MapViewDirector MapViewDirector { get; set; }

        public RectTransform RectTransform
        {
            get
            {
                return transform as RectTransform;
            }
        }

        public PolygonCollider2D PolygonCollider
        {
            get
            {
                return polygonCollider;
            }
        }

        /// <summary>
        /// The group of the territory's name.
        /// </summary>
        public CanvasGroup ChildCanvasGroup
        {
            get
            {
                return childCanvasGroup;
            }
        }

        public CheckpointPresenter[] CheckpointPresenters { get; set; }

        public TerritoryData TerritoryData { get; private set; }

        public void SetTerritoryData(TerritoryData data)
        {
            TerritoryData = data;
            SetCheckpointData();
        }

        public void SetCheckpointData()
        {
            // CheckpointPresenters must be assigned first. Presenter i receives checkpoint i, so
            // Checkpoints needs at least as many entries as there are presenters.
            for (int i = 0; i < CheckpointPresenters.Length; i++)
            {
                CheckpointPresenters[i].SetData(TerritoryData.Checkpoints[i]);
            }
        }

        public CheckpointPresenter GetCheckpointPresenter(CheckpointData checkpoint)
        {
            // Returns null when no presenter's Data equals checkpoint.
            return Array.Find(CheckpointPresenters, presenter => presenter.Data == checkpoint);
        }

        /// <summary>
        /// Connects each checkpoint with the one before it.
        /// </summary>
        public void GeneratePaths()
        {
            // Starting at 1, n checkpoints make n - 1 paths. Four checkpoints give paths 0-1, 1-2
            // and 2-3, and one or no checkpoint gives none.
            for (int i = 1; i < CheckpointPresenters.Length; i++)
            {
                CheckpointPathPresenter path = Instantiate(pathPrefab);
                path.transform.SetParent(transform, false);
                // As the first sibling, the path is drawn behind the territory's other children.
                path.transform.SetAsFirstSibling();
                path.SetConnects(CheckpointPresenters[i - 1], CheckpointPresenters[i]);
                path.StartAnimation();
            }
        }

        /// <summary>
        /// Shows (1) or hides (0) the highlight.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            highlightGroup.alpha = alpha;
        }

        public IEnumerator FadeTerritoryAnimation(float alpha)
        {
            // The fade starts from the current alpha. From 0 towards 1 with fadeDuration 0.5, the
            // alpha is about 0.5 after 0.25 seconds.
            float startAlpha = highlightGroup.alpha;
            float time = 0f;
            while (time < fadeDuration)
            {
                SetAlpha(Mathf.Lerp(startAlpha, alpha, time / fadeDuration));
                yield return null;
                time += Time.deltaTime;
            }

            // The loop stops before reaching the target, so the target alpha is set exactly. A
            // fadeDuration of zero or less skips the loop and jumps straight to it.
            SetAlpha(alpha);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            MapViewDirector.OnTerritoryClicked(this);
        }
    }
}
