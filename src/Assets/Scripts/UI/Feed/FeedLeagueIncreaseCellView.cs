/*
 * Fills a league increase feed cell with localized text that names the player and gives their
 * league number.
 */
using IXBERO.Localization;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	public class FeedLeagueIncreaseCellView : FeedCellView<MELROREN.GameSparks.MELRORENFeedController.LeagueIncreaseEntry>
	{
		[SerializeField]
		private TextMeshProUGUI entryText;

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			// With no entry bound, the cell shows the text of a fixed key instead.
			if (_data == null)
			{
				entryText.SetOriginalText(Localization.Key("ALDEFEN_ERROR"));
			}
			else
			{
				entryText.SetOriginalText(Localization.Format(Localization.Key("feed_league_increase_text"), Localization.Literal(_data.DisplayName), Localization.Integer(_data.LeagueDisplayNumber)));
			}
		}
	}
}
