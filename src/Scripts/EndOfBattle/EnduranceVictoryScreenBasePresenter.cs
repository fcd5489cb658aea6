/*
 * Shared flow for endurance victory screens. Init stores the owning presenter, activates the
 * screen, clears the animator's Skip flag and plays the victory clip. Continuing hides this screen
 * and opens the used-cards screen with the same owner.
 */
using MELROREN.Audio;
using MELROREN.UI;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public abstract class EnduranceVictoryScreenBasePresenter : MonoBehaviour
	{
		protected const string SkipTrigger = "Skip";

		[SerializeField] protected Animator animator;
		[SerializeField] private EnduranceUsedCardsScreenPresenter usedCardsPresenter;

		protected EndOfBattlePresenter endOfBattlePresenter;

		public virtual void Init(EndOfBattlePresenter presenter)
		{
			endOfBattlePresenter = presenter;

			gameObject.SetActive(true);
			animator.SetBool(SkipTrigger, false);
			
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Victory);
		}

		public virtual void OnContinueButtonClicked()
		{
			ShowUsedCardsPopup();
		}

		private void ShowUsedCardsPopup()
		{
			gameObject.SetActive(false);
			usedCardsPresenter.Init(endOfBattlePresenter);
		}
	}
}
