/*
 * Renders a feed cell announcing that a player upgraded a card, with the card, its quoted name
 * coloured by rarity and the new level. A missing entry shows the error text and hides the card.
 */
using IXBERO.Localization;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	public class FeedCardUpgradeCellView : FeedCellView<MELROREN.GameSparks.MELRORENFeedController.CardUpgradeEntry>
	{
		[SerializeField]
		private TextMeshProUGUI upgradeText;

		[SerializeField]
		private TextMeshProUGUI cardName;

		[SerializeField]
		private Transform cardAnchor;

		[SerializeField]
		private CardWithRarityPresenter cardPrefab;

		private CardWithRarityPresenter _cardPresenter;

		/// <summary>
		/// Created once per cell; false keeps the presenter's local layout under the anchor.
		/// </summary>
		private void Awake()
		{
			_cardPresenter = Instantiate(cardPrefab);
			_cardPresenter.transform.SetParent(cardAnchor, false);
		}

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			if (_data == null)
			{
				upgradeText.SetOriginalText(Localization.Key("ALDEFEN_ERROR"));
				cardName.SetOriginalText(Localization.Literal(string.Empty));
				_cardPresenter.gameObject.SetActive(false);
			}
			else
			{
				CardProperties cardProperties = new CardProperties(_data.CardName);
				_cardPresenter.gameObject.SetActive(true);
				_cardPresenter.SetData(cardProperties);
				// The display name fills the first placeholder and CardLevel the second.
				upgradeText.SetOriginalText(Localization.Format(Localization.Key("feed_card_upgraded_text"), Localization.Literal(_data.DisplayName), Localization.Integer(_data.CardLevel)));
				cardName.SetOriginalText(Localization.Colored(GlobalUIColors.GetRarityColor(cardProperties.Rarity), Localization.Format(Localization.Literal("\"{0}\""), CalrofenLocalizations.GetCardName(cardProperties))));
			}
		}
	}
}
