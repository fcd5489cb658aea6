using System.Collections;
using IXBERO.Localization;
using MELROREN.GameSparks;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// The leagues of the tournament: the player's league and trophies, the trophies the next league takes, and the
    /// finishing of a league the player has gone past.
    /// </summary>
    public class LeaguesPresenter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI leagueText;

        [SerializeField]
        private TextMeshProUGUI trophiesText;

        [SerializeField]
        private TextMeshProUGUI nextLeagueText;

        [SerializeField]
        private float finishLeagueSeconds = 1.0f;

        private Tournament _tournament;

        public void SetData(Tournament tournament)
        {
            _tournament = tournament;

            leagueText.SetOriginalText(Localization.Format(Localization.Key("league"), Localization.Integer(tournament.DisplayLeagueNumber(tournament.League))));
            trophiesText.SetOriginalText(Localization.Integer(tournament.Trophies));

            bool hasNextLeague = tournament.League + 1 < tournament.Leagues.Count;
            nextLeagueText.gameObject.SetActive(hasNextLeague);
            if (hasNextLeague)
            {
                nextLeagueText.SetOriginalText(Localization.Integer(tournament.Leagues[tournament.League + 1].MinimumTrophies));
            }
        }

        public void Reset()
        {
            _tournament = null;

            leagueText.SetOriginalText(Localization.Literal(string.Empty));
            trophiesText.SetOriginalText(Localization.Literal(string.Empty));
            nextLeagueText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the league as finished, for as long as that takes.
        /// </summary>
        public IEnumerator FinishLeague(int league)
        {
            leagueText.SetOriginalText(Localization.Format(Localization.Key("league_finished"), Localization.Integer(_tournament.DisplayLeagueNumber(league))));
            yield return new WaitForSeconds(finishLeagueSeconds);

            SetData(_tournament);
        }
    }
}
