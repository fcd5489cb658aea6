/*
 * A card entry inside a card request alert, with a progress bar and a selected underlay. SetCard
 * with an alert stores that alert, which the click handler then uses. So that overload must run
 * before any click.
 */
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;

namespace MELROREN.UI
{
    public class RequestCardPresenter : UICardPresenter
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor
        [SerializeField]
        GameObject selectedUnderlay;
        [SerializeField]
        CardProgressBar progressBar;
#pragma warning restore 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor

        CardRequestAlert _alert;

        public override void OnCardClicked()
        {
            // Turns on only this presenter's own underlay, then reports this presenter to the
            // alert.
            SetSelected(true);
            _alert.SelectCard(this);
        }

        public void SetCard(PlayerCard card, CardRequestAlert alert)
        {
            // The base UICardPresenter SetCard sets the sprites, level label and traits before the
            // progress bar is set.
            SetCard(card);
            progressBar.SetCard(card);
            _alert = alert;
        }

        public void SetSelected(bool selected)
        {
            selectedUnderlay.SetActive(selected);
        }
    }
}
