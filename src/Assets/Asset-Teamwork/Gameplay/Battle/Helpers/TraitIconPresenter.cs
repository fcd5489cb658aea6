/*
 * Shows one trait icon that can be clicked and can play a "use" animation. Initialize and SetImage
 * set it up. A click opens a trait explanation alert. PlayUseAnimation starts a coroutine that
 * waits until the icon has been visible for at least MinSecondsVisibleBeforeUse since it was last
 * enabled, swaps the Reset trigger for Use, and deactivates the object once the Animator reaches
 * the use state. Because OnEnable re-arms Reset and restarts the clock, a re-enabled icon starts
 * over.
 */
using System.Collections;
using IXBERO.AlertSystem;
using MELROREN.Animation;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Battle
{
    public class TraitIconPresenter : MonoBehaviour
    {
        /// <summary>
        /// Hashed once per class, so no string lookups happen at trigger time.
        /// </summary>
        private static readonly int UseTriggerHash = Animator.StringToHash("Use");
        private static readonly int ResetTriggerHash = Animator.StringToHash("Reset");
        private static readonly int UseStateHash = Animator.StringToHash("TraitIconUse");

        private const float MinSecondsVisibleBeforeUse = 0.5f;
        
        [SerializeField]
        private CardProperties.Trait trait;
        [SerializeField]
        private Button buttonComponent;
        [SerializeField]
        private Image traitImage;
        [SerializeField]
        private Image additiveImage;
        [SerializeField]
        private LayoutElement layoutElement;
        [SerializeField]
        private ImageGlowAnimation glowAnimation;
        [SerializeField]
        private Animator animator;
        /// <summary>
        /// When unset, GetMirroredPresenter falls back to this presenter.
        /// </summary>
        [SerializeField]
        private TraitIconPresenter mirroredPresenter;
        
        private float _activationTime;
        
        public CardProperties.Trait Trait => trait;

        public void Initialize(bool clickable, bool showGlowAnimation, float preferredSize)
        {
            buttonComponent.enabled = clickable;
            // Turning raycasts off keeps a non-clickable icon from catching pointer input.
            traitImage.raycastTarget = clickable;
            glowAnimation.enabled = showGlowAnimation;
            layoutElement.preferredWidth = preferredSize;
            layoutElement.preferredHeight = preferredSize;
        }

        private void OnEnable()
        {
            // Clears a Use trigger left from before the object was disabled, so the icon returns
            // to its reset state rather than replaying the use animation.
            animator.ResetTrigger(UseTriggerHash);
            animator.SetTrigger(ResetTriggerHash);
            _activationTime = Time.time;
        }

        public void SetImage(Sprite sprite)
        {
            traitImage.sprite = sprite;
            additiveImage.sprite = sprite;
        }
        
        public TraitIconPresenter GetMirroredPresenter()
        {
            return mirroredPresenter == null ? this : mirroredPresenter;
        }

        public void PlayUseAnimation() => StartCoroutine(CoUse());

        public void OnClick()
        {
            // The alert is given this icon's serialized trait to explain.
            AlertController.Instance.Show<TraitExplanationAlert>(
                x => x.ShowExplanation(trait));
        }
        
        private IEnumerator CoUse()
        {
            // If we haven't shown the icon long enough, wait here until we have.
            float visibleTimeRemaining = _activationTime + MinSecondsVisibleBeforeUse - Time.time;

            if (visibleTimeRemaining > 0)
            {
                yield return new WaitForSeconds(visibleTimeRemaining);
            }
            
            // Reset is cleared so a pending Reset trigger cannot pull the Animator away from the
            // use state.
            animator.ResetTrigger(ResetTriggerHash);
            animator.SetTrigger(UseTriggerHash);

            // Polls once per frame, so the object is hidden only after the Animator has entered
            // the use state.
            while (!animator.IsInState(UseStateHash))
            {
                yield return null;
            }

            gameObject.SetActive(false);
        }
    }
}
