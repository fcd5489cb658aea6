/*
 * Pause toggle for regular battles. SetBattleController keeps the controller only when it is a
 * BattleControllerRegular and hides the button otherwise. Each click flips between pausing with
 * the pause alert shown and resuming with that alert hidden.
 */
using IXBERO.AlertSystem;
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN.Battle
{
    public class PauseButton : MonoBehaviour
    {
        private BattleControllerRegular _battleController;

        public void OnClicked()
        {
            this.TogglePause();
        }
        public void SetBattleController(BattleControllerBase battleController)
        {
            _battleController = battleController as BattleControllerRegular;
            gameObject.SetActive(_battleController != null);
        }

        private void TogglePause() 
        {
            if (this._battleController.IsPaused) 
            {
                this._battleController.Play();
                AlertController.Instance.Hide(AlertController.Instance.GetAlert<MELROREN.UI.BattlePauseAlert>());
            } 
            else
            {
                this._battleController.Pause();
                // The show callback hands the same controller to the alert's Init.
                AlertController.Instance.Show<MELROREN.UI.BattlePauseAlert>((alert) => {
                    alert.Init(this._battleController);
                });
			}
        }

    }
}
