using IXBERO.AlertSystem;
using MELROREN.Controller;

namespace MELROREN.UI
{
    /// <summary>
    /// Shown while a battle is paused: resumes the battle when hidden, or lets the player give up.
    /// </summary>
    public class BattlePauseAlert : Alert
    {
        private BattleControllerRegular _battleController;

        public void Init(BattleControllerRegular battleController)
        {
            _battleController = battleController;
            AddOnHiddenEvent(alert => _battleController.Play());
        }

        public void OnResumeButtonClicked()
        {
            Hide();
        }

        public void OnGiveUpButtonClicked()
        {
            Hide();
            _battleController.PlayerGivesUp();
        }
    }
}
