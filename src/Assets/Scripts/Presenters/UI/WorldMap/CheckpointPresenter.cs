/*
 * Shows one checkpoint marker on the world map from its CheckpointData. SetData stores the data,
 * derives boss, current and highest flags, then applies visuals. It hides the marker outside
 * unlocked territories, picks a regular or boss image with a defeated or normal sprite, and fades
 * in the player coin on the current checkpoint after a delay.
 */
using System;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MELROREN.UI.WorldMap
{
    public class CheckpointPresenter : UIBehaviour
    {
        [SerializeField]
        private GameObject playerCoin;
        [SerializeField]
        private GameObject goody;
        [SerializeField]
        private Image regularImage;
        [SerializeField]
        private Image bossImage;

        [SerializeField, Header("Sprites")]
        private Sprite defeatedSprite;
        [SerializeField]
        private Sprite defeatedBossSprite;
        [SerializeField]
        private Sprite regularSprite;
        [SerializeField]
        private Sprite regularBossSprite;

        private bool _isBoss;
        private bool _isCurrent;
        private bool _isHighest;

        private bool _isInUnlockedTerritory;

        private CheckpointData _data;
        public CheckpointData Data
        {
            get
            {
                return _data;
            }
        }

        public RectTransform RectTransform
        {
            get
            {
                return transform as RectTransform;

            }
        }

        public bool IsBoss
        {
            get
            {
                return _isBoss;
            }
        }

        public bool IsCurrent
        {
            get
            {
                return _isCurrent;
            }
        }

        public bool IsHighest
        {
            get 
            { 
                return _isHighest;
            }
        }

        /// <summary>
        /// Must be called before the query methods or the properties that read _data.
        /// </summary>
        public void SetData(CheckpointData data)
        {
            _data = data;
            _isBoss = data.IsBossCheckpoint();
            _isInUnlockedTerritory = data.IsInUnlockedTerritory();

            // The flags must be set before SetCheckpointVisual, because SetPlayerCoin reads
            // _isCurrent.
            SetIsCurrent();
            SetIsHighest();
            SetCheckpointVisual();
        }

        [SerializeField]
        private float coinFadeInDuration = 1f;

        [SerializeField]
        private float coinDelayDuration = 2f;

        /// <summary>
        /// True for the territory's current checkpoint and every earlier one.
        /// </summary>
        public bool CurrentOrLower()
        {
            return _data.CheckpointIndex <= _data.GetTerritory().CurrentCheckpoint;
        }

        private void SetIsCurrent()
        {
            _isCurrent = _data.CheckpointIndex == _data.GetTerritory().CurrentCheckpoint;
        }

        private void SetIsHighest()
        {
            TerritoryData territoryData = _data.GetTerritory();
            // Looks up the territory's checkpoint at the CurrentCheckpoint index, so that index
            // must be within Checkpoints.
            CheckpointData highestCheckpoint = territoryData.Checkpoints[territoryData.CurrentCheckpoint];

            // Compares both the territory index and the checkpoint index, so a checkpoint with the
            // same index in another territory does not match.
            _isHighest = _data.TerritoryIndex == highestCheckpoint.TerritoryIndex &&
                _data.CheckpointIndex == highestCheckpoint.CheckpointIndex;
        }

        private void SetCheckpointVisual()
        {
            if (!_isInUnlockedTerritory)
            {
                // Markers in territories that are not unlocked are hidden and get no sprite or
                // coin setup.
                base.gameObject.SetActive(false);
                return;
            }

            SetVisualAccordingToSetup();
            SetPlayerCoin();
        }

        private void SetPlayerCoin()
        {
            // Hides the coin on every checkpoint except the current one.
            playerCoin.SetActive(_isCurrent);

            if (_isCurrent)
            {
                StartCoroutine(FadeInCoin(delay: coinDelayDuration));
            }
        }

        private void SetVisualAccordingToSetup()
        {
            goody.SetActive(_data.HasGoody);

            TerritoryData territoryData = _data.GetTerritory();
            // The comparison is strict, so the current checkpoint is not defeated; for example,
            // with current 3, indexes 0 to 2 use defeated sprites and 3 onward use regular ones.
            bool defeated = _data.CheckpointIndex < territoryData.CurrentCheckpoint;

            // Only one of the two images is active, and the sprite is chosen to match the
            // checkpoint's type.
            if (_data.IsBossCheckpoint())
            {
                bossImage.gameObject.SetActive(true);
                regularImage.gameObject.SetActive(false);

                bossImage.sprite = defeated ? defeatedBossSprite : regularBossSprite;
            }
            else
            {
                bossImage.gameObject.SetActive(false);
                regularImage.gameObject.SetActive(true);

                regularImage.sprite = defeated ? defeatedSprite : regularSprite;
            }
        }

        private System.Collections.IEnumerator FadeInCoin(float delay = 0f)
        {
            CanvasGroup cg = playerCoin.GetComponent<CanvasGroup>();
            // Alpha is set to 0 before the delay, so the coin stays invisible while it waits.
            cg.alpha = 0f;

            // Skips the wait when the delay is exactly zero.
            if (!delay.Equals(0f))
            {
                yield return new WaitForSeconds(delay);
            }

            float time = 0f;
            while (time < coinFadeInDuration)
            {
                time += Time.deltaTime;

                float progress = time / coinFadeInDuration;
                // Clamps because the last frame's deltaTime can push time past coinFadeInDuration,
                // giving a ratio above 1.
                progress = Mathf.Clamp01(progress);

                cg.alpha = progress;

                yield return null;
            }

            // Sets full opacity at the end, including when coinFadeInDuration is zero or negative
            // and the loop never runs.
            cg.alpha = 1f;

            yield break;
        }
    }
}
