/*
 * Runs the tab bar. It maps each tab button to a navigation view type and forwards clicks to the
 * navigation controller. As the pager moves, it highlights the button of the most visible view,
 * and it slides the bar in or out through animator triggers. Badges on the cards, store,
 * tournament and campaign buttons are recomputed from RootController data: the cards and
 * tournament badges once in Start, the store badge on every enable, and each again when its source
 * controller raises a change event. Awake must build both lookup dictionaries before clicks or
 * pager events arrive, since those handlers read them directly.
 */
#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;

using IXBERO.UI;
using MELROREN.Controller;
using MELROREN.UI;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace MELROREN.UI
{
	public sealed class TabBarController : UIBehaviourSingleton< TabBarController >
	{
		/// <summary>
		/// Raised by SlideOut right after the slide-out trigger is set, while the bar is still
		/// animating away.
		/// </summary>
		public event Action OnWillHideEvent;
		/// <summary>
		/// The null check is needed because invoking an event with no subscribers would throw.
		/// </summary>
		private void FireOnWillHideEvent()
		{
			if( OnWillHideEvent != null )
				OnWillHideEvent();
		}

		/// <summary>
		/// Raised only after the ShowAnimationDuration delay that SlideIn starts, not when SlideIn
		/// is called.
		/// </summary>
		public event Action OnDidShowEvent;
		private void FireOnDidShowEvent()
		{
			if( OnDidShowEvent != null )
				OnDidShowEvent();
		}

		/// <summary>
		/// Seconds SlideIn waits before setting _barIsFullyShown and raising OnDidShowEvent.
		/// </summary>
		private const float ShowAnimationDuration = 0.25f;

		[SerializeField] private NavigationController navigationController;
		/// <summary>
		/// Every button here is enabled or disabled by the slide calls, and each one's Type becomes
		/// a key in the view lookups.
		/// </summary>
		[SerializeField] private List< TabBarButton > tabButtons;

       
        /// <summary>
        /// Separate references used only for badge updates; they are addressed directly rather than
        /// looked up by view type.
        /// </summary>
        [SerializeField] private TabBarButton tournamentButton;

        [SerializeField] private TabBarButton cardsButton;
        [SerializeField] private TabBarButton storeButton;


        [SerializeField] private TabBarButton campaignButton;

        [SerializeField] private HorizontalOrVerticalLayoutGroup buttons;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private Animator animator;

		/// <summary>
		/// Currently highlighted button; null until the first pager event finds a mapped view.
		/// </summary>
		TabBarButton _activeButton;
		Dictionary< ViewController.ViewType, TabBarButton > _viewToButton;
		Dictionary< TabBarButton, ViewController.ViewType > _buttonToView;

		/// <summary>
		/// Two flags are needed because a slide-in takes time: _barIsShowingOrSlidingIn flips as
		/// soon as SlideIn runs, while _barIsFullyShown waits for the delayed coroutine. Both start
		/// true, so the bar counts as visible on load.
		/// </summary>
		bool _barIsShowingOrSlidingIn = true;
		bool _barIsFullyShown = true;

		public bool IsFullyShown { get { return _barIsFullyShown; } }
		public CanvasGroup CanvasGroup { get { return canvasGroup; } }

		protected override void Awake()
		{
			base.Awake();

			// Build view to button mapping
			_viewToButton = new Dictionary< ViewController.ViewType, TabBarButton >();
			// If two buttons share a Type, the later one overwrites the earlier, so each view type
			// maps to exactly one button.
			foreach( TabBarButton button in tabButtons )
				_viewToButton[ button.Type ] = button;

			// Invert view to button mapping
			_buttonToView = new Dictionary< TabBarButton, ViewController.ViewType >();
			// The reverse map is built from the deduplicated dictionary, so only buttons that kept
			// a view entry get a reverse entry.
			var keys = new List<ViewController.ViewType>(_viewToButton.Keys);
			foreach (var v in keys)
			{
				_buttonToView[_viewToButton[v]] = v;
			}
		
		}

		/// <summary>
		/// Badges are computed before subscribing so they are already correct if no change event
		/// ever fires.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// Set card badge
			OnPlayerCardsChanged();

            // Set tournament badge
            UpdateTournamentBadge();

			// Register events
			UIBehaviourSingleton<NavigationController>.Instance.ViewShownEvent += OnViewShown;
			RootController.Instance.Player.CardsChangedEvent += OnPlayerCardsChanged;
			RootController.Instance.Player.LevelChangedEvent += OnPlayerLevelChanged;
			RootController.Instance.ShopController.CardShopItemsChangedEvent += OnShopCardsChanged;
			RootController.Instance.ShopController.CardsSeenByPlayerChangedEvent += OnCardsSeenByPlayerChanged;
			RootController.Instance.CardPackController.FreePackAvailableChangedEvent += OnFreePackAvailableChanged;
			RootController.Instance.CardPackController.VictoryPackAvailableChangedEvent += OnVictoryPackAvailableChanged;
			RootController.Instance.GameSparksControllerGame.TournamentController.TournamentSeenByPlayerChanged += UpdateTournamentBadge;
			RootController.Instance.GameSparksControllerGame.TournamentController.RewardsController.PendingRewardsChangedEvent += UpdateTournamentBadge;
			RootController.Instance.EnduranceController.EnduranceSeenByPlayerChanged += UpdateCampaignBadge;
		}

		/// <summary>
		/// Root controller subscriptions are removed unconditionally. The navigation singleton is
		/// checked first because it may no longer be available during teardown.
		/// </summary>
		protected override void OnDestroy()
		{
			// Unregister events
			RootController.Instance.Player.CardsChangedEvent -= OnPlayerCardsChanged;
			RootController.Instance.Player.LevelChangedEvent -= OnPlayerLevelChanged;
			RootController.Instance.ShopController.CardShopItemsChangedEvent -= OnShopCardsChanged;
			RootController.Instance.ShopController.CardsSeenByPlayerChangedEvent -= OnCardsSeenByPlayerChanged;
			RootController.Instance.CardPackController.FreePackAvailableChangedEvent -= OnFreePackAvailableChanged;
			RootController.Instance.CardPackController.VictoryPackAvailableChangedEvent -= OnVictoryPackAvailableChanged;
            RootController.Instance.GameSparksControllerGame.TournamentController.TournamentSeenByPlayerChanged -= UpdateTournamentBadge;
            RootController.Instance.GameSparksControllerGame.TournamentController.RewardsController.PendingRewardsChangedEvent -= UpdateTournamentBadge;
			RootController.Instance.EnduranceController.EnduranceSeenByPlayerChanged -= UpdateCampaignBadge;

			if( UIBehaviourSingleton<NavigationController>.IsAvailable )
				UIBehaviourSingleton<NavigationController>.Instance.ViewShownEvent -= OnViewShown;

			base.OnDestroy();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// This subscription follows the enabled state, so pager moves while disabled do not
			// update the highlight until the next move after re-enabling.
			navigationController.PagerPositionChangedEvent += OnPagerPositionChanged;
			UpdateShopButtonBadge();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			navigationController.PagerPositionChangedEvent -= OnPagerPositionChanged;
		}

		/// <summary>
		/// Throws when the button has no reverse entry, because the indexer is used rather than
		/// TryGetValue.
		/// </summary>
		public void OnButtonClicked( TabBarButton button )
		{
			navigationController.Show( _buttonToView[ button ] );
		}

		public void ShowView( ViewController.ViewType viewType )
		{
			navigationController.Show( viewType );
		}

		/// <summary>
		/// The guard means repeated calls while hidden or already sliding out do nothing, so
		/// OnWillHideEvent fires once per slide-out.
		/// </summary>
		public void SlideOut()
		{
			if( _barIsShowingOrSlidingIn )
			{
				_barIsShowingOrSlidingIn = false;
				_barIsFullyShown = false;

				// Buttons are disabled before the animation starts, so they cannot be tapped while
				// the bar slides away.
				ToggleNavigationButtons( false );

				animator.SetTrigger( "SlideOut" );

				FireOnWillHideEvent();
			}
		}

		public void SlideIn()
		{
			if( _barIsShowingOrSlidingIn == false )
			{
				_barIsShowingOrSlidingIn = true;

				ToggleNavigationButtons( true );

				animator.SetTrigger( "SlideIn" );

				// _barIsFullyShown stays false here and only becomes true when the coroutine ends.
				StartCoroutine( CoFireShownEventAfterDelay( ShowAnimationDuration ) );
			}
		}


		/// <summary>
		/// The badge count is cards that can level up plus newly added cards. For example, 2
		/// levelable cards and 1 new card show "3". Passing false hides the badge whatever the
		/// count is.
		/// </summary>
		public void UpdateCardButtonBadge(bool enabled)
		{
			int numBadgeNeeded = 0;
			var p = RootController.Instance.Player;
			foreach(var pc in p.FoundCardCollection)
			{
				if(pc.CanLevelUp())
				{
					numBadgeNeeded++;
				}
			}

			numBadgeNeeded += p.NewlyAddedCards.Count;
			cardsButton.SetBadge(numBadgeNeeded > 0 && enabled, IXBERO.Localization.Localization.Integer(numBadgeNeeded) );
		}

		public void UpdateShopButtonBadge()
		{
			MELROREN.IAP.ShopController shopController = RootController.Instance.ShopController;
			CardPacks.CardPackRootController cardPackController = RootController.Instance.CardPackController;

			// The special badge needs a legendary-day state whose legendary cards are still
			// unseen. The plain badge only shows without it and when a free or victory pack is
			// available, so the two badges never show together.
			bool showSpecialExclamationBadge = shopController.IsStateInLegendaryDay && !shopController.LegendaryCardsSeenByPlayer;
			bool showExclamationBadge = !showSpecialExclamationBadge && (cardPackController.FreePackAvailable || cardPackController.VictoriesPackAvailable);

			storeButton.SetSpecialExclamationBadge( showSpecialExclamationBadge );
			storeButton.SetExclamationBadge( showExclamationBadge );
		}

		IEnumerator CoFireShownEventAfterDelay( float delay )
		{
			yield return new WaitForSeconds( delay );

			_barIsFullyShown = true;
			FireOnDidShowEvent();
		}

		void ToggleNavigationButtons( bool isActive )
		{
			foreach( var button in tabButtons )
				button.ToggleButton( isActive );
		}
			
		/// <summary>
		/// The previous button is deactivated before the new one is activated. Passing null just
		/// clears the highlight.
		/// </summary>
		private void SetButtonActive(TabBarButton button)
		{
			if( _activeButton != null )
				_activeButton.SetButtonActive( false );

			_activeButton = button;

			if( _activeButton != null )
				_activeButton.SetButtonActive( true );
		}


		/// <summary>
		/// Only showing the card collection view triggers a recount; other views leave every badge
		/// as it is.
		/// </summary>
		void OnViewShown( ViewController view )
		{
			if(view.Type == ViewController.ViewType.CardCollection)
			{
				OnPlayerCardsChanged();
			}
		}

        public void UpdateTournamentBadge()
        {
            var _tournamentController = RootController.Instance.GameSparksControllerGame.TournamentController;

            // The badge shows while the tournament is unlocked but not yet seen, or while rewards
            // are pending; either condition alone is enough.
            bool showUnlockedExclamation = _tournamentController.IsUnlocked && !_tournamentController.UnlockedSeenByPlayer;

            bool showRewardExclamation = RootController.Instance.GameSparksControllerGame.TournamentController.RewardsController.HasPendingRewards;
            
            tournamentButton.SetExclamationBadge( showUnlockedExclamation || showRewardExclamation );

        }

		private void UpdateCampaignBadge()
		{
			var controller = RootController.Instance.EnduranceController;

			bool showUnlockedExclamation = controller.IsUnlocked && !controller.UnlockedSeenByPlayer;
			campaignButton.SetExclamationBadge( showUnlockedExclamation );
		}

		void OnPlayerCardsChanged()
		{
			UpdateCardButtonBadge(true);
		}

        /// <summary>
        /// Both positions are ignored, and the highlight follows whatever view the navigation
        /// controller reports as most visible. A view with no mapped button leaves the previous
        /// highlight in place.
        /// </summary>
        void OnPagerPositionChanged( float oldPosition, float newPosition )
		{
			TabBarButton button;
			if( _viewToButton.TryGetValue( navigationController.MostVisibleView.Type, out button ) )
				SetButtonActive( button );
		}

		void OnShopCardsChanged()
		{
			UpdateShopButtonBadge();
		}

		void OnCardsSeenByPlayerChanged()
		{
			UpdateShopButtonBadge();
		}

		void OnVictoryPackAvailableChanged()
		{
			UpdateShopButtonBadge();
		}

		void OnFreePackAvailableChanged()
		{
			UpdateShopButtonBadge();
		}

		/// <summary>
		/// A level change refreshes both badges that depend on an IsUnlocked flag.
		/// </summary>
		void OnPlayerLevelChanged(int oldLevel, int newLevel)
		{
			this.UpdateCampaignBadge();
			this.UpdateTournamentBadge();
		}
	}
}
