/*
 * Shows one card at a given level with its localized name. Each Init destroys the previous
 * presenter, creates a new one under the card root sized to the root's current width, and sets the
 * title.
 */
using IXBERO.AlertSystem;
using MELROREN.Properties;
using IXBERO.Localization;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    public class MinimalCardInfoAlert : Alert
    {
        [SerializeField] private CardAtLevelPresenter cardPresenterPrefab = null;
        [SerializeField] private TextMeshProUGUI title = null;
        [SerializeField] private RectTransform cardRoot = null;

        private CardAtLevelPresenter _cardPresenter;

        public override bool Cancellable { get { return false; } }

        public void Init(CardProperties card, int level)
        {
            if (_cardPresenter != null)
            {
                // Destroys the previous presenter so that repeated Init calls leave only one card
                // on screen.
                Destroy(_cardPresenter.gameObject);
            }

            _cardPresenter = Instantiate(cardPresenterPrefab);

            _cardPresenter.transform.SetParent(cardRoot, false);
            // The width is read from cardRoot's rect at the time of the call.
            _cardPresenter.SetCard(card, level, cardRoot.rect.width);

            title.SetOriginalText(CalrofenLocalizations.GetCardName(card));
        }
    }
}
