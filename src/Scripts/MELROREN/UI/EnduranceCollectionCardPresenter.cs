/*
 * Collection card variant that greys out cards already used in endurance mode. It hides the stats
 * of used cards and of empty slots, and accepts a null card for an empty slot. SetAvailable asks
 * EnduranceController whether the card is used, then toggles materials, labels, the progress bar,
 * clickability and the lock overlay from that state.
 */
using MELROREN.Controller;
using MELROREN.Model;

namespace MELROREN.UI
{
    public class EnduranceCollectionCardPresenter : BaseCollectionCardPresenter
    {
        bool _isUsed;

        /// <summary>
        /// Requires a card, so an empty slot never counts as used and shows no lock overlay.
        /// </summary>
        public bool IsUsed => Card != null && _isUsed;
        bool IsAvailable => Card != null && !IsUsed;

        public void SetAvailable()
        {
            playerOwnsCard = true;
            // A null card sets _isUsed to true, but IsUsed and IsAvailable both stay false for an
            // empty slot, because each requires a card.
            _isUsed = Card == null || RootController.Instance.EnduranceController.CardIsUsed(Card);

            frontImage.enabled = Card != null;

            frontImage.material = IsUsed ? unavailableMaterial : availableMaterial;
            frame.sprite = GetFrameImage(frontImage.enabled);

            levelLabelRoot.SetActive(IsAvailable);
            energyPropertyLabelRoot.SetActive(IsAvailable);
            healthDamagePropertiesLabelRoot.SetActive(IsAvailable);
            _traitIconController.gameObject.SetActive(IsAvailable);

            progressBar.SetProgressBar(IsAvailable && ShouldShowProgress());

            if (IsAvailable)
            {
                SetLevelLabel();
            }

            // Empty slots are not clickable; used and available cards are.
            canBeClicked = Card != null;

            lockOverlay.SetActive(IsUsed);
        }

        public override void SetCard(PlayerCard card)
        {
            // A null card skips base.SetCard and only refreshes the visuals as an empty slot.
            if (card == null)
            {
                Card = null;
                SetAvailable();
                return;
            }

            base.SetCard(card);
        }
    }
}
