/*
 * Shows the amounts of coins, diamonds and experience a player received, each in its own row.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using UnityEngine;

namespace MELROREN.UI
{
    public class ReceivedCurrenciesAlert : Alert
    {
        [SerializeField] private GameObject coinsRoot;
        [SerializeField] private GameObject diamondsRoot;
        [SerializeField] private GameObject xpRoot;
        [SerializeField] private TMPro.TextMeshProUGUI coinsText;
        [SerializeField] private TMPro.TextMeshProUGUI diamondsText;
        [SerializeField] private TMPro.TextMeshProUGUI xpText;

        public void SetData(int coins, int diamonds, int xp)
        {
            // A row is shown only for a positive amount; for example, 50 coins and 0 diamonds show
            // just the coin row. All three texts are still set, including those in hidden rows.
            coinsRoot.SetActive(coins > 0);
            diamondsRoot.SetActive(diamonds > 0);
            xpRoot.SetActive(xp > 0);

            coinsText.SetOriginalText(Localization.Integer(coins),
                adaptSizeFirst: true,
                forceUpdate: true);
            diamondsText.SetOriginalText(Localization.Integer(diamonds),
                adaptSizeFirst: true,
                forceUpdate: true);
            xpText.SetOriginalText(Localization.Integer(xp),
                adaptSizeFirst: true,
                forceUpdate: true);
        }
    }
}
