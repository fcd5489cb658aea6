using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Tweening;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public sealed class ProfileBarPresenter : UIBehaviourSingleton<ProfileBarPresenter>
    {
        public event Action OnBarSlidedOutEvent;
        public event Action OnBarSlidedInEvent;

        private static readonly Dictionary<Variant, List<Element>> _variants = new Dictionary<Variant, List<Element>>
        {
            {
                Variant.Default,
                new List<Element>
                {
                    Element.Level,
                    Element.Coins,
                    Element.Diamonds
                }
            },
            {
                Variant.Tournament,
                new List<Element>
                {
                    Element.OnlineName,
                    Element.Trophies,
                    Element.Coins,
                    Element.Diamonds
                }
            }
        };

        [SerializeField] private Elements elements;

        [SerializeField] private bool startHidden;

        [SerializeField] [Header("Items")] private TextMeshProUGUI levelField;

        [SerializeField] private Image levelProgressFill;

        [SerializeField] private TextMeshProUGUI onlineName;

        [SerializeField] private NumberChangeAnimator coinsAnimator;

        [SerializeField] private NumberChangeAnimator diamondsAnimator;

        [SerializeField] private NumberChangeAnimator trophiesAnimator;

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] [Header("Animations")] private Tweener slideOutTweener;

        [SerializeField] private Tweener slideInTweener;

        private Variant _currentVariant;
        private Variant? _targetVariant;
        private TargetState _targetState;
        private bool _isSliding;

        public Variant CurrentVariant
        {
            get { return _currentVariant; }
        }

        public CanvasGroup CanvasGroup
        {
            get { return canvasGroup; }
        }

        public bool IgnoreCoinUpdates { get; set; }

        public bool IgnoreDiamondUpdates { get; set; }

        protected override void Awake()
        {
            base.Awake();

            if (startHidden)
            {
                SlideOut();
                slideOutTweener.StopAndReset(true);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetVariant(_currentVariant);
            OnPlayerChanged();
            FillTournamentData();
            
            var player = RootController.Instance.Player;
            player.StatsChangedEvent += OnPlayerChanged;
            
            var gsForever = RootController.Instance.GameSparksControllerForever;
            var gsGame = RootController.Instance.GameSparksControllerGame;

            gsForever.Authenticator.LoggedInEvent += OnLoggedIn;
            gsForever.Authenticator.LoggedOutEvent += OnLoggedOut;
            gsGame.TournamentController.TournamentChangedEvent += FillTournamentData;

            slideOutTweener.FinishedPlaying += OnTweenerSlidedOut;
            slideInTweener.FinishedPlaying += OnTweenerSlidedIn;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            var player = RootController.Instance.Player;
            player.StatsChangedEvent -= OnPlayerChanged;

            var gsForever = RootController.Instance.GameSparksControllerForever;
            var gsGame = RootController.Instance.GameSparksControllerGame;

            gsForever.Authenticator.LoggedInEvent -= OnLoggedIn;
            gsForever.Authenticator.LoggedOutEvent -= OnLoggedOut;
            gsGame.TournamentController.TournamentChangedEvent -= FillTournamentData;

            slideOutTweener.FinishedPlaying -= OnTweenerSlidedOut;
            slideInTweener.FinishedPlaying -= OnTweenerSlidedIn;
        }

        /// <summary>
        /// Sets the profile bar variant, hiding non-relevant elements based on what the variant needs. Does not animate.
        /// </summary>
        /// <param name="variant">The target variant.</param>
        public void SetVariant(Variant variant)
        {
            _currentVariant = variant;

            var variantElements = _variants[variant];
            foreach (var @enum in elements.Keys)
            {
                elements[@enum].SetActive(variantElements.Contains(@enum));
            }
        }

        /// <summary>
        /// Handles the event of pressing the help button on the profile bar.
        /// </summary>
        public void OnHelpButtonClicked()
        {
            AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(Localization.Literal("This is a placeholder alert for the help button popup."), null));
        }
        
        /// <summary>
        /// Handles the event of pressing the coins plus button on the profile bar.
        /// </summary>
        public void OnCoinsPlusButtonClicked()
        {
            ShopViewController.GotoCoinSection();
        }
        
        /// <summary>
        /// Handles the event of pressing the diamonds plus button on the profile bar.
        /// </summary>
        public void OnDiamondsPlusButtonClicked()
        {
            ShopViewController.GotoDiamondSection();
        }

        /// <summary>
        /// Slides out the profile bar, either to hide it or to replace some elements of it.
        /// </summary>
        public void SlideOut()
        {
            if (!_isSliding && _targetState == TargetState.SlidedOut && !_targetVariant.HasValue)
            {
                return; // Already slided out or in process of sliding out.
            }

            slideInTweener.StopIfNeeded();
            slideOutTweener.PlayIfNeeded(force: false, direction: 1f); // The tween will not play if already playing, doing nothing. Otherwise, it will cancel the opposite direction tweening and play correctly.

            _targetState = TargetState.SlidedOut;
            _isSliding = true;
        }

        /// <summary>
        /// Slides in the profile bar back from hiding, applying the new variant if it was changed while the bar was slided out.
        /// </summary>
        public void SlideIn()
        {
            if (!_isSliding && _targetState == TargetState.SlidedIn)
            {
                return; // Already slided in or in process of sliding in.
            }

            if (slideOutTweener.IsPlaying && _targetVariant.HasValue)
            {
                slideOutTweener.Stop();
                slideOutTweener.Reset(true);

                ApplyTargetVariant();
            }
            else
            {
                slideOutTweener.StopIfNeeded();
            }

            slideInTweener.PlayIfNeeded(force: false, direction: 1f); // The tween will not play if already playing, doing nothing. Otherwise, it will cancel the opposite direction tweening and play correctly.

            _targetState = TargetState.SlidedIn;
            _isSliding = true;
        }

        /// <summary>
        /// Animates the coins change from an old value to a new value, in a specified time.
        /// </summary>
        /// <param name="from">The old value</param>
        /// <param name="to">The new value</param>
        /// <param name="duration">The duration of the animation in seconds.</param>
        public void AnimateCoins(long from, long to, float duration)
        {
            coinsAnimator.SetNumberChange(to - from, from);
            StartCoroutine(coinsAnimator.Animate(duration));
        }

        /// <summary>
        /// Animates the diamonds change from an old value to a new value, in a specified time.
        /// </summary>
        /// <param name="from">The old value</param>
        /// <param name="to">The new value</param>
        /// <param name="duration">The duration of the animation in seconds.</param>
        public void AnimateDiamonds(long from, long to, float duration)
        {
            diamondsAnimator.SetNumberChange(to - from, from);
            StartCoroutine(diamondsAnimator.Animate(duration));
        }

        /// <summary>
        /// Animates the target of the profile bar variant.
        /// </summary>
        /// <param name="variant">The target variant.</param>
        public void AnimateToVariant(Variant variant)
        {
            if (_targetVariant.HasValue)
            {
                _targetVariant = variant;
                return;
            }

            if (CurrentVariant == variant)
            {
                return;
            }

            _targetVariant = variant;

            SlideOut();
            _targetState = TargetState.SlidedIn;
            _isSliding = true;
        }

        /// <summary>
        /// Forces applying the target variant to the profile bar, if avvailable.
        /// </summary>
        public void ApplyTargetVariant()
        {
            if (_targetVariant.HasValue)
            {
                SetVariant(_targetVariant.Value);
                _targetVariant = null;
            }
        }

        private void OnTweenerSlidedOut(Tweener tweener)
        {
            ApplyTargetVariant();

            EventTools.Fire(OnBarSlidedOutEvent);

            if (_targetState == TargetState.SlidedOut)
            {
                _isSliding = false;
            }
            else
            {
                SlideIn();
            }
        }

        private void OnTweenerSlidedIn(Tweener tweener)
        {
            EventTools.Fire(OnBarSlidedInEvent);

            if (_targetState == TargetState.SlidedOut)
            {
                SlideOut();
            }
            else if (_targetState == TargetState.SlidedIn)
            {
                _isSliding = false;
            }
        }

        private void OnPlayerChanged()
        {
            var rootController = RootController.Instance;
            var player = rootController.Player;
            var playerStatics = player.PlayerProperties;

            TextLocalizer.SetOriginalText(levelField, Localization.Format("{0} {1} / {2}", Localization.Key("level"), Localization.Integer(player.Level), Localization.Integer(playerStatics.MaxLevel)));

            if (!IgnoreCoinUpdates)
            {
                coinsAnimator.SetNumber(player.Coins);
            }

            if (!IgnoreDiamondUpdates)
            {
                diamondsAnimator.SetNumber(player.Diamonds);
            }

            var levelFill = (float)(player.Experience - player.XPForCurrentLevel) / (player.XPForNextLevel - player.XPForCurrentLevel);
            if (player.Level == playerStatics.MaxLevel)
            {
                levelFill = 1f;
            }

            levelProgressFill.fillAmount = Mathf.Clamp01(levelFill);
        }

        private void OnLoggedOut()
        {
            FillTournamentData(false);
        }

        private void OnLoggedIn()
        {
            FillTournamentData(true);
        }

        private void FillTournamentData()
        {
            FillTournamentData(RootController.Instance.GameSparksControllerForever.Authenticator.IsLoggedIn);
        }

        private void FillTournamentData(bool isLoggedIn)
        {
            var gsForever = RootController.Instance.GameSparksControllerForever;
            var gsGame = RootController.Instance.GameSparksControllerGame;

            if (isLoggedIn)
            {
                TextLocalizer.SetOriginalText(onlineName, Localization.Literal(gsForever.Authenticator.DisplayName));

                var tournamentController = gsGame.TournamentController;
                if (tournamentController.HasTournament && tournamentController.CurrentTournament.Entered)
                {
                    trophiesAnimator.enabled = true;
                    trophiesAnimator.SetNumber(tournamentController.CurrentTournament.Trophies);
                }
                else
                {
                    trophiesAnimator.enabled = false;
                    TextLocalizer.SetOriginalText(trophiesAnimator.CountUpField, Localization.Literal("-"));
                }
            }
            else
            {
                TextLocalizer.SetOriginalText(onlineName, Localization.Literal("-"));
                trophiesAnimator.enabled = false;
                TextLocalizer.SetOriginalText(trophiesAnimator.CountUpField, Localization.Literal("-"));
            }
        }

        [Serializable]
        private class Elements : SerializedDictionaryBase<Element, GameObject>
        {
        }

        public enum Variant
        {
            Default,
            Tournament
        }

        public enum Element
        {
            Level,
            Coins,
            Diamonds,
            OnlineName,
            Trophies
        }

        public enum TargetState
        {
            SlidedIn,
            SlidedOut
        }
    }
}
