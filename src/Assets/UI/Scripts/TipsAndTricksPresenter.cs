/*
 * Shows one random tip on Start. The shared list holds callables; PickRandom chooses one, and
 * invoking it gives the text passed to SetOriginalText.
 */
using IXBERO.Core;
using IXBERO.Core.Utilities;
using IXBERO.Localization;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    public class TipsAndTricksPresenter : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI text;
        
        public void Start()
        {
            var tipsAndTricksList = SharedKeys.GetTipsAndTricksList();

            var originalString = tipsAndTricksList.PickRandom()();
            this.text.SetOriginalText(originalString, true, true);
        }
    }
}
