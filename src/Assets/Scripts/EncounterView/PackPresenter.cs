/*
 * Presents a card pack in 3D. The pack texture is chosen by pack type, and animator triggers run
 * the enter, draw and exit animations. CoEnter and CoLeave are coroutines that wait on the
 * animator's state, so a caller can yield on them until each animation is done. A click can also
 * spawn a short-lived particle effect under a fixed parent.
 */
using System.Collections;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using UnityEngine;

namespace MELROREN.UI
{
	public class PackPresenter : MonoBehaviour
	{
		/// <summary>
		/// Seconds before a spawned click effect is destroyed.
		/// </summary>
		private const float _clickParticleFxDestroyDelay = 1f;

		private static readonly int ClickTriggerHash = Animator.StringToHash("DrawCard");
		private static readonly int ExitTriggerHash = Animator.StringToHash("Exit");
		private static readonly int EnterTriggerHash = Animator.StringToHash("Enter");

		private static readonly int DelayStateShortNameHash = Animator.StringToHash("CardPackDelay");
		private static readonly int EnterStateShortNameHash = Animator.StringToHash("enter");
		private static readonly int ExitStateShortNameHash = Animator.StringToHash("exit");
		private static readonly int InitialStateShortNameHash = Animator.StringToHash("Initial");

		[SerializeField]
		private Renderer meshRenderer;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private GameObject clickParticleFx;
		[SerializeField]
		private Transform clickParticleFxParent;
		[SerializeField, Space(8)]
		private CardPackImages cardPackImages;

		public void SetPack(CardPack pack)
		{
			// Renderer.material gives this renderer its own material instance, so changing the
			// texture affects only this pack.
			meshRenderer.material.mainTexture = cardPackImages.GetTexture(pack.Properties.PackType);
		}

		public void OnClicked(bool showVfx = true)
		{
			animator.SetTrigger(ClickTriggerHash);
			if (showVfx)
			{
				GameObject instance = Instantiate(clickParticleFx);
				// Parenting with worldPositionStays false and then resetting local position and
				// scale puts the effect at the parent's origin at unit scale.
				instance.transform.SetParent(clickParticleFxParent, false);
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localScale = Vector3.one;
				Destroy(instance, _clickParticleFxDestroyDelay);
			}
		}

		public void SkipEnterAnimation()
		{
			// Skipping sends the same draw trigger as a click, without the particle effect.
			OnClicked(false);
		}

		public IEnumerator CoEnter()
		{
			// An animator on an inactive object does not update, so the trigger is held back until
			// the object is active.
			while (!animator.gameObject.activeInHierarchy)
				yield return null;

			animator.SetTrigger(EnterTriggerHash);

			var currentState = animator.GetCurrentAnimatorStateInfo(0);
			// Keeps waiting while there is no state yet (hash 0), while in Initial, the delay
			// state or exit, and while enter has not finished one full play (normalizedTime up to
			// 1). Any other state ends the wait.
			while (currentState.shortNameHash == 0 ||
				   currentState.shortNameHash == InitialStateShortNameHash ||
				   currentState.shortNameHash == DelayStateShortNameHash ||
				   currentState.shortNameHash == EnterStateShortNameHash && currentState.normalizedTime <= 1f ||
				   currentState.shortNameHash == ExitStateShortNameHash)
			{
				yield return null;
				currentState = animator.GetCurrentAnimatorStateInfo(0);
			}
		}

		public IEnumerator CoLeave()
		{
			// An inactive pack skips the exit animation and is only deactivated.
			if (gameObject.activeInHierarchy)
			{
				animator.SetTrigger(ExitTriggerHash);
				while (!animator.IsInState(ExitStateShortNameHash, 0, true, 1f))
					yield return null;
			}
			
			gameObject.SetActive(false);
		}
	}
}
