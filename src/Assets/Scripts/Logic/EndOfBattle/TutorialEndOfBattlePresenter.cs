using UnityEngine;
using MELROREN.Effects;
using MELROREN.Model;
using MELROREN.SceneLoading;
using MELROREN.Tutorial;
using MELROREN.UI;
using IXBERO.Localization;
using MELROREN.Controller;
using TMPro;



namespace MELROREN.EndOfBattle {
    /// <summary>
    /// An end of battle presenter for a battle that is part of a tutorial section.
    /// That means that it also determines which scene to leave to.
    /// </summary>
    public class TutorialEndOfBattlePresenter : RegularEndOfBattlePresenter {
        public override void LeaveBattleScene() {
            base.LeaveBattleScene();

            TutorialController tc = RootController.Instance.TutorialController;
            if (tc.ShouldStartBattleTutorial()) {
                WelcomeTutorialLoader.LoadScene("BattleView", null);
            }
            else {
                // Otherwise just go back to main
                RegularLoader.LoadScene("Main", SceneData);
            }
        }
    }
}
