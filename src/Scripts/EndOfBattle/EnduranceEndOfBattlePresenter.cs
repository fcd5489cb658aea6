/*
 * Chooses the endurance result screen and the scene to return to. On a loss Show opens the defeat
 * screen. On a win it opens the even or uneven victory screen, depending on whether the previous
 * tier index counts as an even tier. LeaveBattleScene applies the same tier test to choose a
 * target view and scene, and passes the scene data along.
 */
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public class EnduranceEndOfBattlePresenter : EndOfBattlePresenter
	{
		[SerializeField] private EnduranceVictoryScreenUnevenPresenter victoryScreenUneven;
		[SerializeField] private EnduranceVictoryScreenEvenPresenter victoryScreenEven;
		[SerializeField] private EnduranceDefeatScreenPresenter defeatScreen;

		public override void Show(EndOfBattleSceneData sceneData)
		{
			base.Show(sceneData);

			if (Result.PlayerWon)
			{
				var controller = RootController.Instance.EnduranceController;
				if (controller.IsIndexEvenTierNumber(controller.PreviousTierIndex))
				{
					victoryScreenEven.Init(this);
				}
				else
				{
					victoryScreenUneven.Init(this, sceneData.BattleResult);
				}
			}
			else
			{
				defeatScreen.Init(this);
			}
		}

		public override void LeaveBattleScene()
		{
			base.LeaveBattleScene();

			if (Result.PlayerWon)
			{
				var isEvenTier = RootController.Instance.EnduranceController.IsIndexEvenTierNumber(RootController.Instance.EnduranceController.PreviousTierIndex);
				// A win goes to the Main campaign view only for an uneven tier won with an unused
				// slot. Every other outcome, defeat included, returns to the EnduranceMode tiers
				// view.
				if (isEvenTier || !Result.DidHaveUnusedSlot)
				{
					ReturnToEnduranceScene();
				}
				else
				{
					ReturnToMainMenu();
				}
			}
			else
			{
				ReturnToEnduranceScene();
			}
		}

		private void ReturnToEnduranceScene()
		{
			SceneData.TargetView = MELROREN.UI.ViewController.ViewType.EnduranceTiers;
			RegularLoader.LoadScene("EnduranceMode", SceneData);
		}

		private void ReturnToMainMenu()
		{
			SceneData.TargetView = MELROREN.UI.ViewController.ViewType.Campaign;
			RegularLoader.LoadScene("Main", SceneData);
		}
	}
}
