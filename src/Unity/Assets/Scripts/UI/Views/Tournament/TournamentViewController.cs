/*
 * Runs the tournament tab: whenever the view is enabled, shown, retried or a join alert closes, a
 * coroutine fetches tournament data and then rebuilds the screen from a single state picked by
 * DetermineState. That state decides which buttons, text windows, league presenter and countdown
 * are visible, and a failed connection or fetch covers the tab with a disabled overlay carrying a
 * reason. Rewards arrive by two paths: league rewards play out one league at a time in a coroutine
 * that blocks input, and pending tournament rewards are claimed, the cloud save is synchronized,
 * and an alert is shown. The _isGivingRewards flag is shared by both paths, so only one of them
 * runs at a time.
 */
using GameSparks;
using GameSparks.Core;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using System;
using System.Collections;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class TournamentViewController : ViewController
    {
        /// <summary>
        /// Seconds per unit, used by SetTimeLeft to split a duration; for example, 90061 seconds is
        /// 1 day, 1 hour, 1 minute and 1 second.
        /// </summary>
        private const int MinuteInSeconds = 60;
        private const int HourInSeconds = 3600;
        private const int DayInSeconds = 86400;

        /// <summary>
        /// Unit key names passed to Localization.PluralKey together with the count, so the plural
        /// form follows the number shown.
        /// </summary>
        private const string DaysKey = "days";
        private const string HoursKey = "hours";
        private const string MinutesKey = "minutes";
        private const string SecondsKey = "seconds";

        /// <summary>
        /// Shown in place of View when the tournament feature is switched off; SetActiveView
        /// toggles the two as opposites.
        /// </summary>
        [SerializeField]
        private GameObject disabledView;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private GameObject spinner;

        /// <summary>
        /// Overlay with a reason text. SetViewDisabled writes the reason only when it activates the
        /// overlay, so a second reason arriving while it is already up is not shown;
        /// OnRetryButtonClicked clears it.
        /// </summary>
        [SerializeField]
        private GameObject disabledRoot;

        [SerializeField]
        private TextMeshProUGUI disabledReasonText;

        [SerializeField]
        [Header("Tournaments")]
        private GameObject bannerTextJoined;

        [SerializeField]
        private GameObject bannerTextNotJoined;

        [SerializeField]
        private TextMeshProUGUI bannerSubtitle;

        [SerializeField]
        private LeaguesPresenter leagues;

        [SerializeField]
        private GameObject timeLeftRoot;

        [SerializeField]
        private TextMeshProUGUI timeLeft;

        [SerializeField]
        private GameObject textWindowRoot;

        [SerializeField]
        private TextMeshProUGUI textWindow;

        [SerializeField]
        private GameObject fancyTextWindowRoot;

        [SerializeField]
        private TextMeshProUGUI fancyTextWindow;

        [SerializeField]
        private GameObject loginButton;

        [SerializeField]
        private GameObject enterButton;

        [SerializeField]
        private GameObject battleButton;

        /// <summary>
        /// Read from FeatureProperties each time the view starts showing, and gates the tournament
        /// work in OnShowing, OnShown and OnHiding.
        /// </summary>
        private bool _isTournamentTabEnabled;

        /// <summary>
        /// A non-null _dataRoutine makes DetermineState report SynchronizingWithServer. A non-null
        /// _timeLeftUpdateRoutine means the countdown is running and keeps StartUpdatingTimeLeft
        /// from starting a second one.
        /// </summary>
        private Coroutine _dataRoutine;
        private Coroutine _timeLeftUpdateRoutine;

        private TournamentController _tournamentController;
        private GameSparksAuthenticator _auth;
        private GameSparksControllerForever _controller;

        /// <summary>
        /// Longest wait, in unscaled seconds, for the server connection in RetrieveDataRoutine.
        /// </summary>
        [SerializeField]
        private float timeoutInSeconds = 10.0f;
        /// <summary>
        /// Set only after the connection wait; once true it is never cleared, so later fetches skip
        /// the wait.
        /// </summary>
        private bool _hasInternet;
        private bool _isGivingRewards;

        /// <summary>
        /// DetermineState returns exactly one of these, and UpdateTournamentUi derives every
        /// visibility toggle from it.
        /// </summary>
        private enum UiState
        {
            SynchronizingWithServer,
            NoConnection,
            ShouldLogin,
            NoTournament,
            CanEnter,
            CanBattle,
            IsLocked
        }

        public override ViewType Type { get { return ViewType.Tournament; } }

        public CanvasGroup CanvasGroup
        {
            get
            {
                return canvasGroup;
            }
        }

        private bool HasOpponents { get { return TournamentController.HasMatchAvailable; } }
        private bool HasTournament { get { return TournamentController.HasTournament; } }
        /// <summary>
        /// Checks HasTournament first, so CurrentTournament is only read when a tournament exists.
        /// </summary>
        private bool HasEnteredTournament { get { return HasTournament && TournamentController.CurrentTournament.Entered; } }

        /// <summary>
        /// Negative once EndTime has passed; for example, an EndTime two hours after the current
        /// UTC time gives 02:00:00.
        /// </summary>
        private TimeSpan TimeRemaining
        {
            get
            {
                if (!HasTournament)
                {
                    return TimeSpan.Zero;
                }
                return TournamentController.CurrentTournament.EndTime - DateTime.UtcNow;
            }
        }

        private bool IsRunningRoutine { get { return _dataRoutine != null; } }

        /// <summary>
        /// Looked up through RootController on first use and cached for later reads; the two
        /// properties below follow the same pattern.
        /// </summary>
        private GameSparksAuthenticator Authenticator
        {
            get
            {
                if (_auth == null)
                {
                    _auth = RootController.Instance.GameSparksControllerForever.Authenticator;
                }
                return _auth;
            }
        }

        private GameSparksControllerForever GSController
        {
            get
            {
                if (_controller == null)
                {
                    _controller = RootController.Instance.GameSparksControllerForever;
                }
                return _controller;
            }
        }

        private TournamentController TournamentController
        {
            get
            {
                if (_tournamentController == null)
                {
                    _tournamentController = RootController.Instance.GameSparksControllerGame.TournamentController;
                }
                return _tournamentController;
            }
        }

        /// <summary>
        /// Fetches immediately and subscribes to RegisteredEvent, so a new registration triggers a
        /// fresh fetch; OnDisable and OnDestroy remove that handler.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateData();
            RootController.Instance.GameSparksControllerForever.Authenticator.RegisteredEvent += UpdateData;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            RootController.Instance.GameSparksControllerForever.Authenticator.RegisteredEvent -= UpdateData;
        }

        protected override void OnShowing()
        {
            base.OnShowing();

            // Must run first, because it sets _isTournamentTabEnabled, which is checked just
            // below.
            SetActiveView();

            if (_isTournamentTabEnabled)
            {
                // Switches the profile bar only when navigation is heading to this view.
                UIBehaviourSingleton<NavigationController>.DoWith((NavigationController nav) =>
                {
                    if (nav.TargetView == this)
                    {
                        SetProfileBarVariant(ProfileBarPresenter.Variant.Tournament);
                    }
                });

                // Subscribed here and removed in OnHiding, so tournament changes trigger reward
                // claims only while the tab is visible.
                TournamentController.TournamentChangedEvent += GiveAvailableRewards;
                UpdateData();
            }
        }

        protected override void OnShown()
        {
            base.OnShown();

            if (_isTournamentTabEnabled)
            {
                // Records the unlock state the player has now seen.
                TournamentController.UnlockedSeenByPlayer = TournamentController.IsUnlocked;

                SetProfileBarVariant(ProfileBarPresenter.Variant.Tournament);
                UpdateTournamentUi();
            }

            // Runs whether or not the feature flag is on; GiveAvailableRewards returns early when
            // it has nothing to do.
            GiveAvailableRewards();
        }

        protected override void OnHiding()
        {
            base.OnHiding();

            if (_isTournamentTabEnabled)
            {
                SetProfileBarVariant(ProfileBarPresenter.Variant.Default);
            }

            // Removed without checking the flag; removing a handler that was never added has no
            // effect on a C# event.
            TournamentController.TournamentChangedEvent -= GiveAvailableRewards;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            TournamentController.RewardsController.PendingRewardsChangedEvent -= GiveAvailableRewards;
            RootController.Instance.GameSparksControllerForever.Authenticator.RegisteredEvent -= UpdateData;
        }

        public void OnLoginClicked()
        {
            AlertController.Instance.Show<ALDEFENLoginAlert>();
        }

        public void OnEnterClicked()
        {
            EnterTournament();
        }

        /// <summary>
        /// Disables navigation input before loading the battle scene, passing a snapshot of the
        /// player and the current tournament league; nothing in this method turns it back on.
        /// </summary>
        public void OnBattleClicked()
        {
            UIBehaviourSingleton<NavigationController>.Instance.SetInteractable(false);
            TournamentLoader.LoadScene("BattleView", OnlinePlayer.CreateFromPlayer(RootController.Instance.Player), RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament.League);
        }

        /// <summary>
        /// Clears the overlay before refetching, so a new failure can show its reason. The
        /// immediate UI rebuild sees the fetch still running and shows the checking-data text until
        /// the fetch ends.
        /// </summary>
        public void OnRetryButtonClicked()
        {
            SetViewEnabled();
            UpdateData();
            UpdateTournamentUi();
        }

        private void SetActiveView()
        {
            // A fresh FeatureProperties is read on every show, so the flag can change between
            // visits.
            FeatureProperties fp = new FeatureProperties();
            _isTournamentTabEnabled = fp.IsTournamentEnabled;

            View.gameObject.SetActive(_isTournamentTabEnabled);
            disabledView.SetActive(!_isTournamentTabEnabled);
        }

        private void SetProfileBarVariant(ProfileBarPresenter.Variant variant)
        {
            UIBehaviourSingleton<ProfileBarPresenter>.DoWith((ProfileBarPresenter bar) =>
            {
                bar.AnimateToVariant(variant);
            });
        }

        private void EnterTournament()
        {
            AlertController.Instance.Show<JoinTournamentAlert>(
                // Setup Alert.
                (alert) => {
                    alert.Initialize();
                    // Once the join alert closes, data is refetched and the UI rebuilt, whether or
                    // not the player actually joined.
                    alert.AddOnHiddenEvent((joinAlert) =>
                    {
                        UpdateData();
                        UpdateTournamentUi();
                    });
                }
            );
        }

        private void ShowSpinner(bool show)
        {
            // Calls SetActive only when the visibility actually changes.
            if (spinner.activeSelf != show)
            {
                spinner.SetActive(show);
            }
        }

        /// <summary>
        /// An untilLeague of -1 means the current tournament league. The coroutine stops at once if
        /// rewards are already being given or the view is not fully shown. Otherwise it blocks
        /// input on this view, the tab bar and the profile bar, waits one frame, then for each
        /// league from HighestAwardedLeague up to one below the target it starts the awards and
        /// waits for the leagues presenter to finish. For example, highest 2 and league 4 awards
        /// leagues 2 and 3. Input is restored afterwards.
        /// </summary>
        private IEnumerator GiveLeagueRewards(int untilLeague = -1)
        {
            if (_isGivingRewards || ViewStatus != ViewStatus.Shown)
            {
                yield break;
            }

            _isGivingRewards = true;
            canvasGroup.blocksRaycasts = false;
            UIBehaviourSingleton<TabBarController>.DoWith((TabBarController bar) =>
            {
                bar.CanvasGroup.blocksRaycasts = false;
            });
            UIBehaviourSingleton<ProfileBarPresenter>.DoWith((ProfileBarPresenter bar) =>
            {
                bar.CanvasGroup.blocksRaycasts = false;
            });
            yield return null;

            Tournament tournament = TournamentController.CurrentTournament;
            int oldLeague = TournamentController.RewardsController.HighestAwardedLeague;
            int newLeague = untilLeague == -1 ? tournament.League : untilLeague;

            while (oldLeague < newLeague)
            {
                TournamentController.RewardsController.StartAwardingLeagueRewards(oldLeague);
                yield return leagues.FinishLeague(oldLeague++);
            }

            UIBehaviourSingleton<ProfileBarPresenter>.DoWith((ProfileBarPresenter bar) =>
            {
                bar.CanvasGroup.blocksRaycasts = true;
            });
            UIBehaviourSingleton<TabBarController>.DoWith((TabBarController bar) =>
            {
                bar.CanvasGroup.blocksRaycasts = true;
            });
            canvasGroup.blocksRaycasts = true;
            _isGivingRewards = false;
        }

        private void GiveAvailableRewards()
        {
            // Also serves as an event handler, so it checks Unity's overloaded null comparison,
            // which is true once this component has been destroyed.
            if (_isGivingRewards || this == null)
            {
                return;
            }

            // The flag is set before the asynchronous claim starts and released on three paths: a
            // failed claim, no pending rewards, or the rewards alert closing.
            _isGivingRewards = true;
            if (TournamentController.RewardsController.HasPendingRewards)
            {
                TournamentController.RewardsController.ClaimRewards((result) =>
                {
                    if (!result.Success)
                    {
                        _isGivingRewards = false;
                        return;
                    }

                    Action OnSynched = () => {
                        AlertController.Instance.Show<TournamentRewardsAlert>((alert) =>
                        {
                            alert.SetData(TournamentController.RewardsController.StartAwardingTournamentRewards());
                            alert.AddOnHiddenEvent((hiddenAlert) =>
                            {
                                _isGivingRewards = false;
                            });
                        });
                    };
                    // Waits for the cloud save synchronization before showing the rewards alert.
                    RootController.Instance.GameSparksControllerGame.CloudSaveController.SynchronizeCloudSaveBeforeCallback(OnSynched);
                });
            }
            else
            {
                _isGivingRewards = false;
            }
        }

        private void SetViewDisabled(Localization.RawString reason)
        {
            if (!disabledRoot.activeSelf)
            {
                disabledRoot.SetActive(true);
                TextLocalizer.SetOriginalText(disabledReasonText, reason, true, true);
            }
        }

        private void SetViewEnabled()
        {
            if (disabledRoot.activeSelf)
            {
                disabledRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Visibility comes from one state. The league presenter and countdown appear only in
        /// CanEnter and CanBattle; the plain text window appears for SynchronizingWithServer,
        /// NoTournament and ShouldLogin; NoConnection uses the overlay instead of text. The banners
        /// depend only on whether the player has entered, regardless of state.
        /// </summary>
        private void UpdateTournamentUi()
        {
            UiState state = DetermineState();

            bool showText = state == UiState.SynchronizingWithServer || state == UiState.NoTournament || state == UiState.ShouldLogin;
            bool showLeagues = state != UiState.SynchronizingWithServer && state != UiState.ShouldLogin && state != UiState.NoTournament && state != UiState.NoConnection && state != UiState.IsLocked;

            loginButton.SetActive(state == UiState.ShouldLogin);
            enterButton.SetActive(state == UiState.CanEnter);
            battleButton.SetActive(state == UiState.CanBattle);
            textWindowRoot.SetActive(showText);
            fancyTextWindowRoot.SetActive(state == UiState.IsLocked);

            if (state == UiState.SynchronizingWithServer)
            {
                TextLocalizer.SetOriginalText(textWindow, Localization.Key("pvp_checking_data"), true, true);
            }
            else if (state == UiState.NoTournament)
            {
                TextLocalizer.SetOriginalText(textWindow, Localization.Key("no_active_tournament"), true, true);
            }
            else if (state == UiState.NoConnection)
            {
                SetViewDisabled(Localization.Key("pvp_server_unavailable"));
            }
            else if (state == UiState.ShouldLogin)
            {
                TextLocalizer.SetOriginalText(textWindow, Localization.Key("tournament_please_login"), true, true);
            }
            else if (state == UiState.IsLocked)
            {
                TextLocalizer.SetOriginalText(fancyTextWindow, Localization.Format(Localization.Key("unlocked_at_level"), Localization.Integer(TournamentController.UnlockLevel)), true, true);
            }

            bannerTextJoined.SetActive(HasEnteredTournament);
            bannerTextNotJoined.SetActive(!HasEnteredTournament);

            if (HasEnteredTournament)
            {
                TournamentProperties tournamentProperties = new TournamentProperties();
                int power = RootController.Instance.Player.ActiveDeckPower;
                // The subtitle key is picked from the player's active deck power.
                TextLocalizer.SetOriginalText(bannerSubtitle, Localization.Key(tournamentProperties.GetKeyForDeckPower(power)), true, true);
            }

            if (HasTournament && showLeagues)
            {
                leagues.SetData(TournamentController.CurrentTournament);
                StartUpdatingTimeLeft();

                // Starts the league reward sequence when the player has entered and the awarded
                // league lags behind the current league.
                if (HasEnteredTournament && TournamentController.RewardsController.HighestAwardedLeague != TournamentController.CurrentTournament.League)
                {
                    StartCoroutine(GiveLeagueRewards(-1));
                }
            }
            else
            {
                leagues.Reset();
                StopUpdatingTimeLeft();
            }
        }

        /// <summary>
        /// Checks run in priority order and the first match wins. A locked and offline player gets
        /// IsLocked; a logged-in player with a fetch running gets SynchronizingWithServer; a
        /// tournament whose time has run out gives NoTournament even if the player entered it.
        /// </summary>
        private UiState DetermineState()
        {
            if (!TournamentController.IsUnlocked)
            {
                return UiState.IsLocked;
            }
            if (!GS.Available)
            {
                return UiState.NoConnection;
            }
            if (!Authenticator.IsLoggedIn)
            {
                return UiState.ShouldLogin;
            }
            if (IsRunningRoutine)
            {
                return UiState.SynchronizingWithServer;
            }
            if (!HasTournament || TimeRemaining.CompareTo(TimeSpan.Zero) <= 0)
            {
                return UiState.NoTournament;
            }
            if (!HasEnteredTournament)
            {
                return UiState.CanEnter;
            }
            return UiState.CanBattle;
        }

        private void SetTimeLeft(TimeSpan timeSpan)
        {
            // Rounds to whole seconds and clamps negative durations to zero, then shows only the
            // two largest units. For example, 93784 seconds becomes 1 day and 2 hours, and the
            // remaining 3 minutes and 4 seconds are dropped.
            int seconds = Mathf.Max(0, Mathf.RoundToInt((float)timeSpan.TotalSeconds));

            int days = seconds / DayInSeconds;
            seconds -= days * DayInSeconds;

            int hours = seconds / HourInSeconds;
            seconds -= hours * HourInSeconds;

            int minutes = seconds / MinuteInSeconds;
            seconds -= minutes * MinuteInSeconds;

            string unitA;
            string unitB;
            int aValue;
            int bValue;
            if (days > 0)
            {
                unitA = DaysKey;
                aValue = days;
                unitB = HoursKey;
                bValue = hours;
            }
            else if (hours > 0)
            {
                unitA = HoursKey;
                aValue = hours;
                unitB = MinutesKey;
                bValue = minutes;
            }
            else
            {
                unitA = MinutesKey;
                aValue = minutes;
                unitB = SecondsKey;
                bValue = timeSpan.Seconds;
            }

            TextLocalizer.SetOriginalText(timeLeft, Localization.Format(Localization.Key("ends_in_days_hours_OR_hours_minutes_OR_minutes_seconds"), Localization.Format(Localization.PluralKey(unitA, aValue), Localization.Integer(aValue)), Localization.Format(Localization.PluralKey(unitB, bValue), Localization.Integer(bValue))), true, true);
        }

        private void StartUpdatingTimeLeft()
        {
            // Does nothing if a countdown is already running, so repeated UI rebuilds do not stack
            // coroutines.
            if (_timeLeftUpdateRoutine != null)
            {
                return;
            }

            _timeLeftUpdateRoutine = StartCoroutine(UpdateTimeLeft());
            timeLeftRoot.SetActive(true);
        }

        private void StopUpdatingTimeLeft()
        {
            timeLeftRoot.SetActive(false);
            if (_timeLeftUpdateRoutine != null)
            {
                StopCoroutine(_timeLeftUpdateRoutine);
                _timeLeftUpdateRoutine = null;
            }
        }

        /// <summary>
        /// Ticks once a second. Once time runs out, DetermineState can no longer return CanEnter or
        /// CanBattle, so the UI rebuild reaches the branch that calls StopUpdatingTimeLeft and ends
        /// this loop.
        /// </summary>
        private IEnumerator UpdateTimeLeft()
        {
            while (true)
            {
                SetTimeLeft(TimeRemaining);
                if (TimeRemaining.CompareTo(TimeSpan.Zero) <= 0)
                {
                    UpdateTournamentUi();
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Stops any fetch in progress before starting a new one, so only one RetrieveDataRoutine
        /// runs at a time.
        /// </summary>
        private void UpdateData()
        {
            if (_dataRoutine != null)
            {
                StopCoroutine(_dataRoutine);
                _dataRoutine = null;
            }
            _dataRoutine = StartCoroutine(RetrieveDataRoutine());
        }

        private IEnumerator RetrieveDataRoutine()
        {
            ShowSpinner(true);

            // A locked or logged-out player skips the fetch; the UI rebuild then shows IsLocked or
            // ShouldLogin.
            if (!TournamentController.IsUnlocked)
            {
                EndDataRoutine();
                yield break;
            }
            if (!Authenticator.IsLoggedIn)
            {
                EndDataRoutine();
                yield break;
            }

            // Polls the connection every frame until it is initialized or timeoutInSeconds of
            // unscaled time has passed, then shows the no-internet reason if it is still down.
            if (!_hasInternet)
            {
                float startTime = Time.unscaledTime;
                float endTime = startTime + timeoutInSeconds;
                while (GSController == null || !GSController.HasInitializedConnection)
                {
                    if (Time.unscaledTime >= endTime)
                    {
                        break;
                    }
                    yield return null;
                }
                _hasInternet = GSController != null && GSController.HasInitializedConnection;

                if (!_hasInternet)
                {
                    EndDataRoutine(Localization.Key("pvp_requires_internet"));
                    yield break;
                }
            }

            bool callSuccess = false;
            bool callDone = false;
            // The callback only records the outcome; the loop below waits frame by frame until the
            // callback has run.
            TournamentController.FetchTournament((result) =>
            {
                callSuccess = result.Success;
                callDone = true;
            });

            while (!callDone)
            {
                yield return null;
            }

            if (!callSuccess)
            {
                EndDataRoutine(Localization.Key("pvp_server_unavailable"));
                yield break;
            }

            EndDataRoutine();
        }

        /// <summary>
        /// Clears _dataRoutine before rebuilding, so DetermineState does not report
        /// SynchronizingWithServer for this finished fetch. A non-null key shows the overlay
        /// instead of rebuilding the UI.
        /// </summary>
        private void EndDataRoutine(Localization.RawString disableWithKey = null)
        {
            ShowSpinner(false);
            _dataRoutine = null;
            if (disableWithKey == null)
            {
                UpdateTournamentUi();
            }
            else
            {
                SetViewDisabled(disableWithKey);
            }
        }
    }
}
