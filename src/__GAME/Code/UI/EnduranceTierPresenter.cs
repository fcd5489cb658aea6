using System;
using System.Collections;
using IXBERO.Core.Utilities;
using IXBERO.Localization;
using MELROREN.Animation;
using MELROREN.CardPacks;
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MELROREN.UI
{
    /// <summary>
    /// Handles the display an individual endurance tier in the Endurance tier reward list.
    /// </summary>
    public class EnduranceTierPresenter : MonoBehaviour
    {
        #region VARS
        
        /// <summary>
        /// The background that is visible throughout the entire tier.
        /// </summary>
        [SerializeField, Header("Backgrounds")] private Image backgroundImage;
        
        /// <summary>
        /// The background that'll be visible if this tier is the current one.
        /// </summary>
        [SerializeField] private Sprite selectedSprite;
        
        /// <summary>
        /// The background that'll be visible if this tier is not the current one.
        /// </summary>
        [SerializeField] private Sprite nonSelectedSprite;

        /// <summary>
        /// The graphical inset behind the tier banner and rewards that will appear on top of the background.
        /// </summary>
        [SerializeField] private Image[] insetImages;
        
        /// <summary>
        /// The background inset that is visible if this tier is the current one.
        /// </summary>
        [SerializeField] private Sprite selectedInsetSprite;
        
        /// <summary>
        /// The background inset that is visible if this tier is not the current one.
        /// </summary>
        [SerializeField] private Sprite nonSelectedInsetSprite;
        
        /// <summary>
        /// The banner showing the tier number.
        /// </summary>
        [SerializeField, Header("Tier elements")] private Image tierBanner;

        /// <summary>
        /// The text showing the tier number.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI tierNumberText;
        
        /// <summary>
        /// The text that is part of the locked state and shown instead of the tier number if the tier is still locked.
        /// </summary>
        [SerializeField] private TMPro.TextMeshProUGUI tierLockNumberText;
        
        /// <summary>
        /// The object to show if this tier is locked.
        /// </summary>
        [SerializeField] private GameObject tierLock;
        
        /// <summary>
        /// The game object that is the parent of the object containing the card pack rewards.
        /// </summary>
        [SerializeField] private RectTransform cardPackRewardParent;

        /// <summary>
        /// The presenter that will show the card pack rewards.
        /// </summary>
        [SerializeField] private MultipleCardPackPresenter cardPacksPresenter;
        
        /// <summary>
        /// The sprite that'll mark a reward as claimed.
        /// </summary>
        [SerializeField] private GameObject rewardsCheckmark;
        
        /// <summary>
        /// The root object to transform when the tier is flipping to not show rewards.
        /// </summary>
        [SerializeField, Header("Animations")] private GameObject animationRoot;
        
        /// <summary>
        /// The game object associated with the particle fx played.
        /// </summary>
        [SerializeField] private GameObject particleRoot;
        
        /// <summary>
        /// The curve by which to animate the flip between "claimed" and "not-claimed" tier
        /// </summary>
        [SerializeField, Space(4f)] private AnimationCurve flipCurve;
        
        /// <summary>
        /// The duration of the flip animation (in seconds).
        /// </summary>
        [SerializeField] private float flipDuration;
        
        /// <summary>
        /// The particle systems played when flipping the tiers.
        /// </summary>
        [SerializeField] private ParticleSystem[] flipParticles;
        
        /// <summary>
        /// The index of this tier in a <see cref="EnduranceController"/>'s collection of tiers
        /// </summary>
        private int _index;
        
        /// <summary>
        /// The material used to gray out the tier if its reward has been claimed.
        /// </summary>
        private Material _checkedMaterial;
        
        /// <summary>
        /// The material used for the tier while its reward has not (yet) been claimed.
        /// </summary>
        private Material _uncheckedMaterial;
        #endregion

        #region METHODS
        /// <summary>
        /// Called when the behaviour becomes enabled. Initializes the particle root.
        /// </summary>
        private void OnEnable()
        {
            particleRoot.SetActive(false);
        }
        
        /// <summary>
        /// Sets the animations data.
        /// </summary>
        /// <param name="checkedMaterial">The graphic material to use for a graphic styled for an award-checked theme / endurance tier.</param>
        /// <param name="uncheckedMaterial">The graphic material to use for a theme / endurance tier that has not yet received an award claim.</param>
        public void SetAnimationData(Material checkedMaterial, Material uncheckedMaterial)
        {
            _checkedMaterial = checkedMaterial;
            _uncheckedMaterial = uncheckedMaterial;
        }

        /// <summary>
        /// Sets the display data based off a tier index to show.
        /// </summary>
        /// <param name="index">
        /// The index of a tier, between 0 and <see cref="EnduranceController.TierCount"/>.
        /// </param>
        public void SetData(int index)
        {
            _index = index;

            TextLocalizer.SetOriginalText(tierNumberText, Localization.Integer(index + 1), true);
            TextLocalizer.SetOriginalText(tierLockNumberText, Localization.Integer(index + 1), true);
            
            UpdateData();
        }

        /// <summary>
        /// Plays the card pack reward animation and then shows the packs as claimed.
        /// </summary>
        public IEnumerator AwardCardPacks()
        {
            var animationFinished = false;
            Tweening.Tweener.FinishedPlayingEventHandler handler = null;
            handler = tweener =>
            {
                cardPacksPresenter.Tweener.FinishedPlaying -= handler;
                cardPacksPresenter.Tweener.Reset(false);
                animationFinished = true;
            };
            cardPacksPresenter.Tweener.FinishedPlaying += handler;
            cardPacksPresenter.Tweener.Play(false);
            yield return new WaitUntil(() => animationFinished);

            cardPacksPresenter.transform.localScale = Vector3.one;
            cardPacksPresenter.SetMaterials(_checkedMaterial);
        }

        public IEnumerator FlipAndUpdate(bool triggerParticles)
        {
            if (triggerParticles)
            {
                particleRoot.SetActive(true);
            }
            
            float start = Time.time;
            float normalizedTime = 0f;
            bool updated = false;
            while (normalizedTime < 1f)
            {
                float x = flipCurve.Evaluate(normalizedTime);
                float y = x;
                if (y > 90f)
                {
                    y = 180f - x;
                }

                animationRoot.transform.localRotation = Quaternion.Euler(y, 0f, 0f);

                if (x >= 90f && !updated)
                {
                    UpdateData();
                    updated = true;
                }
                
                yield return null;
                normalizedTime = (Time.time - start) / flipDuration;
            }

            animationRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            if (triggerParticles)
            {
                for (int i = 0, n = flipParticles.Length; i < n; i++)
                {
                    int iLocal = i;
                    yield return new WaitUntil(() => flipParticles[iLocal].isStopped);
                }
                particleRoot.SetActive(false);
            }
        }

        private void UpdateData()
        {
            var endurance = RootController.Instance.EnduranceController;

            var previousTierIndex = endurance.PreviousTierIndex;

            var isLocked = _index > previousTierIndex;
            tierLock.SetActive(isLocked);
            tierNumberText.gameObject.SetActive(!isLocked);
            var isCompleted = _index < previousTierIndex;

            if (_index == previousTierIndex)
            {
                backgroundImage.sprite = selectedSprite;

                foreach (var insetImage in insetImages)
                {
                    insetImage.sprite = selectedInsetSprite;
                }
            }
            else
            {
                backgroundImage.sprite = nonSelectedSprite;

                foreach (var insetImage in insetImages)
                {
                    insetImage.sprite = nonSelectedInsetSprite;
                }
            }
            
            SetCardPackReward(endurance.CardPackRewards[_index], isCompleted);

            var material = isCompleted ? _checkedMaterial : _uncheckedMaterial;
            tierBanner.material = material;
            tierNumberText.material = material;
            
            rewardsCheckmark.SetActive(isCompleted);
        }
        
        /// <summary>
        /// Shows the card pack rewards for the Endurance tier.
        /// Every second tier additionally gets a platinum endurance pack.
        /// </summary>
        /// <param name="possibleRewards">
        /// Enumerable data set of <see cref="CardPackType"/>.
        /// </param>
        /// <param name="isChecked">
        /// Does this tier represent a completed reward state?
        /// </param>
        private void SetCardPackReward(CardPackType[] possibleRewards, bool isChecked)
        {
            if (_index % 2 == 1)
            {
                var list = possibleRewards.ToList();
                if (!list.Contains(CardPackType.EndurancePlatinum))
                {
                    list.Add(CardPackType.EndurancePlatinum);
                    possibleRewards = list.ToArray();
                }
            }

            cardPacksPresenter.transform.SetParent(cardPackRewardParent, false);
            cardPacksPresenter.SetPossibleRewards(possibleRewards);
            cardPacksPresenter.SetMaterials(isChecked ? _checkedMaterial : _uncheckedMaterial);
        }
        #endregion
    }
}
