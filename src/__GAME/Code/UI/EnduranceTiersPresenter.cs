using System;
using System.Collections;
using System.Collections.Generic;
using Invoker;
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// This class is responsible for containing and displaying <see cref="EnduranceTierPresenter"/>,
    /// which show information about a tier in an Inventory Scene.
    /// </summary>
    public class EnduranceTiersPresenter : MonoBehaviour
    {
        #region VARS

        /// <summary>
        /// The parent container within which the tiers are displayed.
        /// </summary>
        [SerializeField] private RectTransform tierList;

        /// <summary>
        /// Prefab to be instantiated for each item in the <see cref="EnduranceController"/>'s tiers.
        /// </summary>
        [SerializeField] private EnduranceTierPresenter tierPrefab;
        
        /// <summary>
        /// The material by which to decolorize graphics elements.
        /// </summary>
        [SerializeField] private Material grayscaleMaterial;
        
        /// <summary>
        /// The script component that allows scripting to scroll through the tiers.
        /// </summary>
        [SerializeField] private ScrollToPosition scroller;

        /// <summary>
        /// The length (in seconds) for scrolling to a tier's rewards.
        /// </summary>
        [SerializeField] private float scrollToRewardsMaxDuration;
        
        /// <summary>
        /// The length (in seconds) for scrolling to a tier once the previous one has been claimed.
        /// </summary>
        [SerializeField] private float scrollToNextTierMaxDuration;
        
        /// <summary>
        /// The delay (in seconds) until the next tier flips.
        /// </summary>
        [SerializeField] private float flipDelay;

        /// <summary>
        /// The controller responsible for holding endurance tier and crystal parameters.
        /// </summary>
        private EnduranceController _enduranceController;
        
        /// <summary>
        /// The material by which to color element for a claimed, checked tier.
        /// </summary>
        private Material _checkedMaterial;
        
        /// <summary>
        /// The material for graphics elements of an unclaimed, unchecked tier.
        /// </summary>
        private Material _uncheckedMaterial;

        /// <summary>
        /// The routine scrolling to the current tier, stopped when a tier is finished.
        /// </summary>
        private IEnumerator _scrollToTierRoutine;

        /// <summary>
        /// The more fine-grained <see cref="EnduranceTierPresenter"/>-instances based off a collection of tiers in <see cref="EnduranceController"/>.
        /// </summary>
        private readonly List<EnduranceTierPresenter> _tierPresenters = new List<EnduranceTierPresenter>();
        #endregion

        #region PROPERTIES
        
        /// <summary>
        /// Returns the <see cref="EnduranceController"/> managed by the <see cref="RootController"/>.
        /// </summary>
        private EnduranceController EnduranceController => _enduranceController ?? (_enduranceController = RootController.Instance.EnduranceController);
        
        /// <summary>
        /// Getter returning a new material with grayscale graphics rendering.
        /// </summary>
        private Material CheckMaterial
        {
            get
            {
                if (_checkedMaterial == null)
                {
                    _checkedMaterial = new Material(grayscaleMaterial);
                    _checkedMaterial.EnableKeyword("GRAYSCALE");
                }

                return _checkedMaterial;
            }
        }

        /// <summary>
        /// Getter returning a new material without grayscale graphics rendering.
        /// </summary>
        private Material UncheckMaterial
        {
            get
            {
                if (_uncheckedMaterial == null)
                {
                    _uncheckedMaterial = new Material(grayscaleMaterial);
                    _uncheckedMaterial.DisableKeyword("GRAYSCALE");
                }

                return _uncheckedMaterial;
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Renders the display of tiers shown.
        /// </summary>
        public void Reset()
        {
            FillTierList();
        }

        /// <summary>
        /// Updates the tier-display from the <see cref="RootController"/>'s <see cref="EnduranceController"/>.
        /// </summary>
        public void SetData()
        {
            FillTierList();
        }

        /// <summary>
        /// Animates view scrolls to a tier and shows the associated rewards claimed - and then scrolls to the next tier.
        /// </summary>
        /// <param name="tier">Index in the collection of tier presenters.</param>
        public IEnumerator FinishTier(int tier)
        {
            var presenter = GetPresenter(tier);
            var nextPresenter = GetPresenter(tier + 1);

            if (_scrollToTierRoutine != null)
            {
                StopCoroutine(_scrollToTierRoutine);
            }
            yield return null;
            
            yield return ScrollToTier(presenter, scrollToRewardsMaxDuration);

            yield return presenter.AwardCardPacks();
            
            StartCoroutine(presenter.FlipAndUpdate(false));

            if (nextPresenter != null)
            {
                Coroutine scrollRoutine = StartCoroutine(ScrollToTier(nextPresenter, scrollToNextTierMaxDuration));
                yield return new WaitForSeconds(flipDelay);

                yield return nextPresenter.FlipAndUpdate(true);
                yield return scrollRoutine;
            }
        }

        /// <summary>
        /// Scrolls the tier list so that the given tier presenter is centered.
        /// </summary>
        /// <param name="presenter">The tier presenter to scroll to.</param>
        /// <param name="maxDuration">The maximal duration of the scroll (in seconds).</param>
        /// <returns>
        /// The routine, finishing once the scroll is done.
        /// </returns>
        private IEnumerator ScrollToTier(EnduranceTierPresenter presenter, float maxDuration)
        {
            var oldValue = scroller.CancelOnUserScroll;
            scroller.CancelOnUserScroll = false;
            
            var target = scroller.Clamp(scroller.GetCenterTarget(presenter.transform as RectTransform));
            var current = scroller.GetComponent<ScrollRect>().normalizedPosition;
            
            float y = Mathf.Abs(target.y - current.y) - 1f;
            float duration = ((y * y * y) + 1f) * maxDuration;
            
            scroller.ScrollTo(target, duration);
            yield return new WaitForSeconds(duration);

            scroller.CancelOnUserScroll = oldValue;
        }

        /// <summary>
        /// Returns an Endurance tier presenter based off the Active index in <see cref="EnduranceController"/>'s tier-collection,
        /// or null if the index is out of bounds.
        /// </summary>
        /// <param name="index">
        /// The item-index desired.
        /// </param>
        /// <returns>
        /// <see cref="EnduranceTierPresenter"/> - if the index is greater than or equal to zero
        /// and less than <see cref="EnduranceController"/>'s tier-collection size,
        /// otherwise null.
        /// </returns>
        private EnduranceTierPresenter GetPresenter(int index)
        {
            if (index < 0 || index >= _tierPresenters.Count)
            {
                return null;
            }
            return _tierPresenters[index];
        }

        /// <summary>
        /// Fills the list of EnduranceTierPresenter with all EnduranceTiers. Already existing ones are reused.
        /// </summary>
        private void FillTierList()
        {
            // eliminate any excess from before
            for (int i = _tierPresenters.Count - 1; i >= EnduranceController.TierCount; i--)
            {
                Destroy(_tierPresenters[i].gameObject);
                _tierPresenters.RemoveAt(i);
            }

            // if we have fewer Presenters than TiersControllers, add some
            for (int i = 0; i < EnduranceController.TierCount; i++)
            {
                EnduranceTierPresenter presenter;
                if (i < _tierPresenters.Count)
                {
                    presenter = _tierPresenters[i];
                }
                else
                {
                    presenter = Instantiate(tierPrefab);
                    presenter.transform.SetParent(tierList, false);
                    presenter.SetAnimationData(CheckMaterial, UncheckMaterial);
                    _tierPresenters.Add(presenter);
                }
                presenter.transform.SetAsFirstSibling();

                presenter.SetData(i);
            }

            var currentTierIndex = EnduranceController.CurrentTierIndex;
            var indexToScrollTo = Mathf.Clamp(currentTierIndex, 0, EnduranceController.TierCount - 1);
            var tierToScrollTo = _tierPresenters[indexToScrollTo];

            StartCoroutine(_scrollToTierRoutine = ActionRoutine.InvokeActionNextFrame(() =>
            {
                scroller.ScrollToCenter(tierToScrollTo.transform as RectTransform);
                _scrollToTierRoutine = null;
            }));
        }
        #endregion
    }
}
