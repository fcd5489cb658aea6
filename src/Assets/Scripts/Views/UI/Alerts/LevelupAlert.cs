/*
 * Shows the level-up screen with the newly reached level and an animated change in health. Init
 * looks up health at the old and new levels, passes the old value and the difference to SetHealth,
 * which feeds the number animator, and then plays the "Enter" trigger. Continuing plays "Exit" and
 * hides the alert.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Properties;
using TMPro;
using UnityEngine;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    public class LevelupAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI levelReachedText = null;
        [SerializeField] private Animator animator = null;
        [SerializeField] private NumberChangeAnimator healthAnimator = null;

        public int Health
        {
            get;
            private set;
        }

        public int DeltaHealth
        {
            get;
            private set;
        }

        /// <summary>
        /// Not cancellable, so the alert is left only through OnContinuePressed.
        /// </summary>
        public override bool Cancellable { get { return false; } }

        public void Init(int oldLevel, int newLevel)
        {
            levelReachedText.SetOriginalText(Local.Format(Local.Key("LEVEL_UP_REWARD_TITLE"), Local.Integer(newLevel)));

            var playerProperties = new PlayerProperties();

            // Levels below 1 count as 0 health; going from level 0 to 1 shows the full level-1
            // health as the gain.
            int oldHealth = Mathf.RoundToInt(oldLevel >= 1 ? playerProperties.GetPlayerHealthAtLevel(oldLevel) : 0);
            int newHealth = Mathf.RoundToInt(newLevel >= 1 ? playerProperties.GetPlayerHealthAtLevel(newLevel) : 0);
            // For example, health 100 at the old level and 120 at the new level gives
            // SetHealth(100, 20).
            SetHealth(oldHealth, newHealth - oldHealth);

            animator.SetTrigger("Enter");
        }

        public void SetHealth(int health, int deltaHealth)
        {
            Health = health;
            DeltaHealth = deltaHealth;
            // The animator receives the change first and the starting health second.
            healthAnimator.SetNumberChange(DeltaHealth, Health);
        }

        #region Click Handlers
        public void OnContinuePressed()
        {
            animator.SetTrigger("Exit");
            Hide();
        }
        #endregion
    }
}
