/*
 * Tournament version of the end-of-battle presenter. After the base Show it hands the battle
 * result to either the victory or the defeat screen, passing itself so that their stop buttons can
 * call LeaveBattleScene. Leaving runs the base leave logic, then sets the target view to
 * Tournament and loads the Main scene with that scene data.
 */
using MELROREN.Effects;
using MELROREN.Model;
using MELROREN.SceneLoading;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.UI;

namespace MELROREN.EndOfBattle {
    public class TournamentEndOfBattlePresenter : EndOfBattlePresenter {
        [SerializeField]
        private TournamentVictoryScreenPresenter victoryScreen;
        [SerializeField]
        private TournamentDefeatScreenPresenter defeatScreen;

        public override void Show(EndOfBattleSceneData sceneData) {
            base.Show(sceneData);

            if (SceneData.BattleResult.PlayerWon) {
                victoryScreen.Init(this, SceneData.BattleResult);
            }
            else {
                defeatScreen.Init(this, SceneData.BattleResult);
            }
        }

        public override void LeaveBattleScene() {
            base.LeaveBattleScene();

            // Go back to tournament view
            SceneData.TargetView = ViewController.ViewType.Tournament;
            RegularLoader.LoadScene("Main", SceneData);
        }
    }
}
