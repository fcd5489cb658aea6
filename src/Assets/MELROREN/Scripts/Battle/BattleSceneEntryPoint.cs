using System;
using MELROREN.Controller;
using MELROREN.SceneLoading;
using MELROREN.Tutorial;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Battle
{
	/// <summary>
	/// The start of the BattleView scene: reads the data the scene was loaded with and starts the one battle controller it
	/// calls for (the others stay inactive): a campaign, endurance or tournament battle, or, without data, the welcome
	/// tutorial's battle.
	/// </summary>
	public class BattleSceneEntryPoint : MonoBehaviour
	{
		[SerializeField] private BattleControllerCheckpoint checkpointController;
		[SerializeField] private BattleControllerEndurance enduranceController;
		[SerializeField] private BattleControllerTournament tournamentController;
		[SerializeField] private BattleControllerTutorial tutorialController;

		public event Action<BattleControllerBase> OnBattleControllerSelectedEvent;

		public BattleControllerBase CurrentBattleController { get; private set; }

		private void Start()
		{
			var sceneData = Loader.CurrentSceneData;
			var tutorials = RootController.Instance.TutorialController;

			if (sceneData is BattleSceneData)
			{
				var battle = (BattleSceneData)sceneData;
				// SetupBattle runs on every branch before anything starts the battle, so the
				// tutorial or the countdown always finds a set-up controller.
				Select(checkpointController).SetupBattle(battle);
				// A boss checkpoint starts BossBattleTutorial instead of the countdown until that
				// tutorial, keyed by its class name, is recorded as finished.
				if (battle.Checkpoint.IsBossCheckpoint() && !tutorials.HasFinishedTutorial(typeof(BossBattleTutorial).Name))
					new BossBattleTutorial(tutorials).StartTutorial();
				else
					checkpointController.StartBattleAfterCountdown();
			}
			else if (sceneData is EnduranceBattleSceneData)
			{
				Select(enduranceController).SetupBattle((EnduranceBattleSceneData)sceneData);
				enduranceController.StartBattleAfterCountdown();
			}
			else if (sceneData is TournamentBattleSceneData)
			{
				Select(tournamentController).SetupBattle((TournamentBattleSceneData)sceneData);
				tournamentController.StartBattleAfterCountdown();
			}
			else
			{
				// Any other scene data, null included, leads to the welcome tutorial battle.
				var tutorial = new BattleTutorial_03(tutorials);
				Select(tutorialController).SetupBattle(tutorial);
				tutorial.StartTutorial();
			}

			// Every branch went through Select, so listeners get the one controller that was
			// activated.
			EventTools.Fire(OnBattleControllerSelectedEvent, CurrentBattleController);
		}

		/// <summary>
		/// Activates the controller (with its AI) and resets it before its first Update.
		/// </summary>
		private T Select<T>(T controller) where T : BattleControllerBase
		{
			controller.gameObject.SetActive(true);
			controller.Reset();
			CurrentBattleController = controller;
			return controller;
		}
	}
}
