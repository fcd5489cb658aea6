/*
 * Drives the tournament defeat screen. Init fills both names, animates the trophy counter from the
 * before-count by the after-minus-before difference, shows the screen and plays the defeat clip.
 * Init reads the current tournament once and stores it with the current and previous league, so
 * the animator flag and the later league-drop alert use the same values. Init also decides button
 * visibility once: an entered tournament that has not expired gets battle and stop, and any other
 * case gets only continue.
 */
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.Effects;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;
using MELROREN.UI;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELROREN.EndOfBattle {
    public class TournamentDefeatScreenPresenter : MonoBehaviour {
        /// <summary>
        /// Hashed once so SetBool calls skip the string lookup; the names must match parameters in
        /// the animator controller.
        /// </summary>
        private static readonly int LeagueDecreasedHash = Animator.StringToHash("DidDecreaseLeague");
        private static readonly int SkipAnimationHash = Animator.StringToHash("SkipAnimation");

        [SerializeField]
        private TextMeshProUGUI playerName;
        [SerializeField]
        private TextMeshProUGUI opponentName;
        [SerializeField]
        private NumberChangeAnimator trophyTextAnimator;
        [SerializeField]
        private DissolveAnimator dissolver;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private GameObject battleButtonRoot;
        [SerializeField]
        private GameObject continueButtonRoot;
        [SerializeField]
        private GameObject stopButtonRoot;

        private EndOfBattlePresenter _endOfBattlePresenter;
        private Tournament _tournament;
        /// <summary>
        /// Both leagues stay 0 when there is no tournament, and OnLeagueDecreased does not read
        /// them in that case.
        /// </summary>
        private int _currLeague;
        private int _prevLeague;

        public void Init(EndOfBattlePresenter presenter, BattleResult result) {
            _endOfBattlePresenter = presenter;

            // The float cast makes the difference a float, e.g. 120 before and 95 after animates
            // from 120 by -25.
            trophyTextAnimator.SetNumberChange((float) result.TrophiesAfter - result.TrophiesBefore, result.TrophiesBefore);

            playerName.text = result.OnlinePlayer.Name;
            opponentName.text = result.OnlineOpponent.Name;
            gameObject.SetActive(true);


            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Defeat);


            // Stored so OnLeagueDecreased reports on the same tournament that set the animator
            // flag below.
            _tournament = RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament;
            if (_tournament != null) {
                _currLeague = _tournament.League;
                _prevLeague = result.PreviousLeague;

                // A lower league number counts as a decrease, e.g. previous 3 and current 2 sets
                // the flag; an equal or higher league leaves the flag untouched.
                if (_currLeague < _prevLeague) {
                    animator.SetBool(LeagueDecreasedHash, true);
                }
            }

            // A null tournament, one not entered, or one that has expired all fall back to
            // continue only; the continue button and the battle/stop pair are never shown
            // together.
            bool showBattleButton = _tournament != null && _tournament.Entered && !_tournament.Expired;
            continueButtonRoot.SetActive(!showBattleButton);
            battleButtonRoot.SetActive(showBattleButton);
            stopButtonRoot.SetActive(showBattleButton);
        }

        public void OnSkipClicked() {
            animator.SetBool(SkipAnimationHash, true);
        }

        public void OnContinueButtonClicked() {
            // The league is read from the controller at click time, not from the stored
            // _tournament, and the player is snapshotted afresh for the new battle scene.
            TournamentLoader.LoadScene("BattleView", OnlinePlayer.CreateFromPlayer(RootController.Instance.Player), RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament.League);
        }

        public void OnStopButtonClicked() {
            _endOfBattlePresenter.LeaveBattleScene();
        }

        public void StartDissolving() {
            dissolver.SetDissolveMaterial();
        }

        /// <summary>
        /// The message is built inside the Show callback, with the display form of the previous
        /// league first and the current league second.
        /// </summary>
        public void OnLeagueDecreased() {
            AlertController.Instance.Show<GenericAlert>(alert => {
                Localization.RawString message;
                if (_tournament != null) {
                    message = Localization.Format(Localization.Key("battle_lost_league_decreased"),
                        Localization.Integer(_tournament.DisplayLeagueNumber(_prevLeague)), Localization.Integer(_tournament.DisplayLeagueNumber(_currLeague)));
                }
                else {
                    // Just hide the league number if no tournament is known
                    message = Localization.Format(Localization.Key("battle_lost_league_decreased"), Localization.Integer(0), Localization.Integer(0));
                }

                alert.LookLikeOkAlert(message);
            });
        }
    }
}
