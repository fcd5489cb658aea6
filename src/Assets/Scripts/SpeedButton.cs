/*
 * Toggles a regular battle between normal and slow battle-logic time scale, swapping which of two
 * images is visible. It hides itself when the given controller is not a BattleControllerRegular.
 */
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN.Battle
{
    public class SpeedButton : MonoBehaviour
    {
        [SerializeField] private GameObject slowImage;
        [SerializeField] private GameObject fastImage;

        [SerializeField] private float NormalSpeed = 1f;
        [SerializeField] private float SlowSpeed = 0.5f;

        private BattleControllerRegular _battleController;
        private bool _slowed = false;

        /// <summary>
        /// The button starts unslowed, so the fast image shows and the slow one is hidden until the
        /// first click.
        /// </summary>
        private void Start() 
        {
            slowImage.SetActive(this._slowed);
            fastImage.SetActive(!this._slowed);
        }

        public void OnClicked()
        {
            this.ToggleSpeed();
        }

        public void SetBattleController(BattleControllerBase battleController)
        {
            _battleController = battleController as BattleControllerRegular;
            gameObject.SetActive(_battleController != null);
        }

        private void ToggleSpeed() 
        {
            // Each click flips the flag and applies the matching scale: 0.5 when slowed, 1
            // otherwise, with the defaults.
            _slowed = !_slowed;
            if (_slowed)
            {
                _battleController.SetBattleLogicTimeScale(SlowSpeed);
            } else {
                _battleController.SetBattleLogicTimeScale(NormalSpeed);
            }

            slowImage.SetActive(this._slowed);
            fastImage.SetActive(!this._slowed);
        }

    }
}
