/*
 * Renders a feed cell announcing that a player unlocked a card, with the card, its quoted name
 * coloured by rarity and where it was found. With no entry, such as an unknown entry type passed
 * by the adapter, it shows the error text and hides the card.
 */
using IXBERO.Localization;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	public class FeedCardUnlockCellView : FeedCellView<MELROREN.GameSparks.MELRORENFeedController.CardUnlockEntry>
	{
		[SerializeField]
		private TextMeshProUGUI unlockText;

		[SerializeField]
		private TextMeshProUGUI cardName;

		[SerializeField]
		private TextMeshProUGUI foundInText;

		[SerializeField]
		private Transform cardAnchor;

		[SerializeField]
		private CardWithRarityPresenter cardPrefab;

		private CardWithRarityPresenter _cardPresenter;

		/// <summary>
		/// Created once per cell; recycled cells keep this presenter and only get new data.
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
				unlockText.SetOriginalText(Localization.Key("ALDEFEN_ERROR"));
				cardName.SetOriginalText(Localization.Literal(string.Empty));
				foundInText.SetOriginalText(Localization.Literal(string.Empty));
				_cardPresenter.gameObject.SetActive(false);
			}
			else
			{
				CardProperties cardProperties = new CardProperties(_data.CardName);
				_cardPresenter.gameObject.SetActive(true);
				_cardPresenter.SetData(cardProperties);
				unlockText.SetOriginalText(Localization.Format(Localization.Key("feed_card_unlocked_text"), Localization.Literal(_data.DisplayName)));
				cardName.SetOriginalText(Localization.Colored(GlobalUIColors.GetRarityColor(cardProperties.Rarity), Localization.Format(Localization.Literal("\"{0}\""), CalrofenLocalizations.GetCardName(cardProperties))));
				// FoundInKey is looked up as a localization key, not shown literally.
				foundInText.SetOriginalText(Localization.Format(Localization.Key("feed_card_unlocked_card_source"), Localization.Key(_data.FoundInKey)));
			}
		}
	}
}
