/*
 * Runs the endurance defeat screen. Init stores the owning presenter, activates the screen and
 * plays the defeat clip. Retry restarts through the endurance controller, skip sets the animator's
 * SkipAnimation flag, and continue hands leaving the scene back to the owner.
 */
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public class EnduranceDefeatScreenPresenter : MonoBehaviour
	{
		[SerializeField]private MELROREN.Controller.BattleControllerEndurance battleControllerEndurance;
		[SerializeField] private Animator animator;

		private EndOfBattlePresenter _endOfBattlePresenter;

		private static readonly int SkipAnimationHash = Animator.StringToHash("SkipAnimation");

		public void Init(EndOfBattlePresenter presenter)
		{
			_endOfBattlePresenter = presenter;
			gameObject.SetActive(true);

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Defeat);
		}

		public void OnRetryButtonClicked()
		{
			battleControllerEndurance.PlayerRestarts();
		}

		public void OnSkipClicked()
		{
			animator.SetBool(SkipAnimationHash, true);
		}

		public void OnContinueButtonClicked()
		{
			_endOfBattlePresenter.LeaveBattleScene();
		}
	}
}
