/*
 * Runs the defeat screen of a regular battle. Init stores the owning end-of-battle presenter,
 * activates the screen and plays the defeat clip. The buttons restart through the checkpoint
 * controller, set the animator's SkipAnimation flag, or hand leaving the scene back to the owner.
 */
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public class DefeatScreenPresenter : MonoBehaviour
	{
		[SerializeField]private Controller.BattleControllerCheckpoint battleControllerCheckpoint;
		[SerializeField] private Animator animator;

		private EndOfBattlePresenter _endOfBattlePresenter;

		private static readonly int SkipAnimationHash = Animator.StringToHash("SkipAnimation");

		public void Init(EndOfBattlePresenter presenter, BattleResult result)
		{
			_endOfBattlePresenter = presenter;
			gameObject.SetActive(true);

			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Defeat);
		}

		public void OnRetryButtonClicked()
		{
			battleControllerCheckpoint.PlayerRestarts();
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
