/*
 * Writes the player's experience, level and coin counts as localized integers into whichever of
 * three text fields are assigned. Values are read from the root controller's player only when the
 * component is enabled, so the texts reflect the state at that moment.
 */
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
    public class PlayerStatsPresenter : UIBehaviour
    {
        [SerializeField] private TextMeshProUGUI experienceTextField;

        [SerializeField] private TextMeshProUGUI levelTextField;

        [SerializeField] private TextMeshProUGUI coinsTextField;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            var rootController = RootController.Instance;
            var player = rootController.Player;
            
            // Each field is optional; an unassigned one is skipped.
            if (experienceTextField != null)
            {
                TextLocalizer.SetOriginalText(experienceTextField, Localization.Integer(player.Experience));
            }

            if (levelTextField != null)
            {
                TextLocalizer.SetOriginalText(levelTextField, Localization.Integer(player.Level));
            }

            if (coinsTextField != null)
            {
                TextLocalizer.SetOriginalText(coinsTextField, Localization.Integer(player.Coins));
            }
        }
    }
}
