/*
 * Card presenter that switches the additive frame overlay on or off before the base SetCard fills
 * in the card.
 */
using UnityEngine;

namespace MELROREN.UI
{
    public class SimpleCardPresenter : UICardPresenter
    {
        [SerializeField]
        GameObject additiveFrame;

        public void SetCard(MELROREN.Model.PlayerCard card, bool showAdditiveFrame)
        {
            additiveFrame.SetActive(showAdditiveFrame);

            SetCard(card);
        }
    }
}
