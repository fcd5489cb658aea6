/*
 * Ends a regular battle by opening the victory or defeat screen that matches the result. Leaving
 * sends stats through the base, asks for local notification permission after a win when the scene
 * data requests it, then loads Main after a win or WorldMap after a loss.
 */
using MELROREN.Battle;
using MELROREN.SceneLoading;
using UnityEngine;

namespace MELROREN.EndOfBattle
{
	public class RegularEndOfBattlePresenter : EndOfBattlePresenter
	{
		[SerializeField] private VictoryScreenPresenter victoryScreen;
		[SerializeField] private DefeatScreenPresenter defeatScreen;

		public override void Show(EndOfBattleSceneData sceneData)
		{
			base.Show(sceneData);

			if (Result.PlayerWon)
			{
				victoryScreen.Init(this, Result);
			}
			else
			{
				defeatScreen.Init(this, Result);
			}
		}

		public override void LeaveBattleScene()
		{
			base.LeaveBattleScene();
			if (Result.PlayerWon && SceneData.AskForLocalNotificationPermission)
			{
				LocalNotificationScheduler.Instance.AskForPermissions();
			}

			var sceneName = Result.PlayerWon ? "Main" : "WorldMap";
			RegularLoader.LoadScene(sceneName, SceneData);
		}
	}
}
