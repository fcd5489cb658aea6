/*
 * Renders a feed cell announcing a player's boss battle win, with the card and a localized
 * sentence naming the player and battleground.
 */
using IXBERO.Localization;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	public class BossBattleWonCellView : FeedCellView<MELROREN.GameSparks.MELRORENFeedController.BossBattleWonEntry>
	{
		[SerializeField]
		private TextMeshProUGUI entryText;

		[SerializeField]
		private Transform cardAnchor;

		[SerializeField]
		private CardWithRarityPresenter cardPrefab;

		private CardWithRarityPresenter _cardPresenter;


		/// <summary>
		/// Created once per cell and reused when the scroller recycles it; false keeps the
		/// presenter's local layout under the anchor.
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
				entryText.SetOriginalText(Localization.Key("ALDEFEN_ERROR"));
				_cardPresenter.gameObject.SetActive(false);
			}
			else
			{
				CardProperties cardProperties = new CardProperties(_data.CardName);
				_cardPresenter.gameObject.SetActive(true);
				_cardPresenter.SetData(cardProperties);
				// TerritoryIndex is shifted by one, so index 0 asks GetBattlegroundName for 1.
				entryText.SetOriginalText(Localization.Format(Localization.Key("feed_boss_battle_won_text"), Localization.Literal(_data.DisplayName), CalrofenLocalizations.GetBattlegroundName(_data.TerritoryIndex + 1)));
			}
		}
	}
}
