/*
 * Runs the endurance-mode deck screen. It lists the player's found cards, minus those already in
 * the endurance battle deck, with cards the endurance controller marks as used sorted after unused
 * ones. Card selection, the use button and double-click are all gated by ownership and use state.
 * Turning the preview on or off slides a tab bar out or in. The battle button checks the deck, may
 * ask for confirmation, then builds both sides' battle data and loads the battle scene.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using System.Collections.Generic;
using System;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.SceneLoading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class EnduranceDeckViewController : BaseCardCollectionViewController
    {
        [SerializeField] private Animator tabBarAnimator = null;

        private EnduranceController _enduranceController = null;
        /// <summary>
        /// Starts true, so the first preview slides the bar out; each trigger fires only when the
        /// flag shows a real state change.
        /// </summary>
        private bool _tabBarOut = true;

        public override ViewController.ViewType Type { get { return ViewController.ViewType.CardCollection; } }
        /// <summary>
        /// Fetched from RootController on first access and cached from then on.
        /// </summary>
        private EnduranceController EnduranceController { get { return _enduranceController ?? (_enduranceController = RootController.Instance.EnduranceController); } }
        protected override BattleDeck BattleDeck { get { return EnduranceController.EnduranceBattleDeck; } }

        protected override void Awake()
        {
            base.Awake();
            // The predicate is read by OpenCardMenu to decide whether the use button appears.
            _useButtonShownPredicate = UseAllowed;
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            FillCardCollection();
        }

        public override void TurnOffPreview()
        {
            base.TurnOffPreview();
            if (!_tabBarOut)
            {
                tabBarAnimator.SetTrigger("SlideIn");
                _tabBarOut = true;
            }
        }

        protected override void TurnOnPreviewFromCollection()
        {
            base.TurnOnPreviewFromCollection();
            if (_tabBarOut)
            {
                tabBarAnimator.SetTrigger("SlideOut");
                _tabBarOut = false;
            }
        }

        protected override void TurnOnPreviewFromDeck()
        {
            base.TurnOnPreviewFromDeck();
            if (_tabBarOut)
            {
                tabBarAnimator.SetTrigger("SlideOut");
                _tabBarOut = false;
            }
        }

        protected override void SelectCard(BaseCollectionCardPresenter presenter)
        {
            // Tapping an unowned card closes any open menu instead of selecting it.
            if (!presenter.PlayerOwnsCard)
            {
                CloseCardMenu();
                return;
            }
            base.SelectCard(presenter);
        }

        protected override void OpenCardMenu(BaseCollectionCardPresenter presenter)
        {
            _lastSelectedCardPresenter = presenter;
            _selectedCardPresenter = presenter;
            var useButtonShown = _useButtonShownPredicate(presenter.Card);
            _selectedCardPresenter.OpenMenu(useButtonShown, true);
        }

        protected override void InitCard(PlayerCard card, BaseCollectionCardPresenter cardPresenter)
        {
            if (cardPresenter != null)
            {
                // The cast on the following line requires every presenter to be an
                // EnduranceCollectionCardPresenter.
                cardPresenter.Init(this);
                cardPresenter.SetCard(card);
				((EnduranceCollectionCardPresenter)cardPresenter).SetAvailable();
                cardPresenter.ToggleDpsIcon(sortOrderController.CurrentSortOrder == SortCriterium.DamagePerSecond);
                cardPresenter.CloseMenu();
            }
        }

        protected override void EnsureBattleDeckPresenters()
        {
            // Presenters are built only on the first call, and later calls reuse them.
            if (_battleDeckPresenters.Count == 0)
            {
                for (var index = 0; index < Constants.BattleDeckSize; index++)
                {
                    var cardPresenter = Instantiate(cardPrefab);
                    // Indices 0 to 3 go to the top row and every later index goes to the bottom
                    // row.
                    cardPresenter.transform.SetParent(index < 4 ? topBattleDeckRow : bottomBattleDeckRow, false);
                    cardPresenter.Init(this);
					((EnduranceCollectionCardPresenter)cardPresenter).SetAvailable();
                    cardPresenter.CloseMenu();
                    _battleDeckPresenters.Add(cardPresenter);
                }
            }
        }

        protected override void FillCardCollection()
        {
            // The deck presenters are refilled only while deck sorting is not marked dirty.
            if (!_deckSortingIsDirty)
            {
                FillDeck();
            }

            // All pooled collection presenters are returned before the list is rebuilt.
            _collectionPresenters.ReturnAll(null);

            var battleDeckCards = new List<PlayerCard>(EnduranceController.EnduranceBattleDeck);
            var remainingPlayerCards = new List<PlayerCard>(Player.FoundCardCollection);

            foreach (var battleDeckCard in battleDeckCards)
            {
                // Remove drops one matching entry per deck card, so a card present twice in the
                // found collection keeps one copy in the list.
                remainingPlayerCards.Remove(battleDeckCard);
            }

            remainingPlayerCards.Sort(UsedCardComparer);
            FillList(remainingPlayerCards.ConvertAll(x => x.Name), collectionSection);

            // Presenters left in the pool after FillList are hidden, so stale cards from an
            // earlier fill stay invisible.
            foreach (var availableCollectionPresenters in _collectionPresenters.Available)
            {
                availableCollectionPresenters.gameObject.SetActive(false);
            }
        }

        protected override bool CardCanBeClicked(BaseCollectionCardPresenter clickedCard)
        {
            return clickedCard.Card != null;
        }

        protected override bool DoubleClickAllowed(PlayerCard card)
        {
            return base.DoubleClickAllowed(card) && UseAllowed(card);
        }

        /// <summary>
        /// Used cards sort after unused ones, and ties fall through to OwnedCardComparer. For
        /// example, a used card compared with an unused one returns 1 and is placed after it.
        /// </summary>
        private int UsedCardComparer(PlayerCard lhs, PlayerCard rhs)
        {
            var lhsUsed = EnduranceController.CardIsUsed(lhs);
            var rhsUsed = EnduranceController.CardIsUsed(rhs);
            if (lhsUsed && !rhsUsed)
            {
                return 1;
            }
            if (rhsUsed && !lhsUsed)
            {
                return -1;
            }
            return OwnedCardComparer(lhs, rhs);
        }

        public void OnBackClicked()
        {
            UIBehaviourSingleton<NavigationController>.Instance.Show(ViewController.ViewType.EnduranceTiers);
        }

        public void OnBattleClicked()
        {
            if (!EnduranceController.DeckIsValid())
            {
                AlertController.Instance.Show<GenericAlert>(alert => alert.ConfigureAsSingleButtonAlert("not_enough_cards_for_battle".Key(), "ok".Key(), alert.Hide));
                return;
            }

            // Confirmation is asked only when the current tier index is not an even tier number
            // and all card pack slots are full. Answering yes runs StartBattle.
            if (!EnduranceController.IsIndexEvenTierNumber(EnduranceController.CurrentTierIndex) &&
                RootController.Instance.CardPackController.AllSlotsFull)
            {
                AlertController.Instance.Show<GenericAlert>(x => x.LookLikeYesNoAlert("cardpack_slots_full".Key(), StartBattle));
            }
            else
            {
                StartBattle();
            }
        }

        private void StartBattle()
        {
            // This runs before the controller's StartBattle, so the first-battle event is tracked
            // while HasStarted is still false.
            if (!RootController.Instance.EnduranceController.HasStarted)
            {
                RootController.Instance.GameSparksControllerGame.Tracking.Track(GameSparksTrackingEvents.FirstEnduranceBattleStarted);
            }

            // The player side is built from the endurance deck, using the player's MaxHealth.
            var playerData = BattlePlayer.CreateFromDeck(_enduranceController.EnduranceBattleDeck, RootController.Instance.Player.MaxHealth, true);
            var opponentData = RootController.Instance.EnduranceController.StartBattle();
            var sceneData = new EnduranceBattleSceneData(playerData, opponentData);
            RegularLoader.LoadScene("BattleView", sceneData);
        }

        private bool UseAllowed(PlayerCard card)
        {
            // A used card may still be used if it is already in the battle deck, which keeps deck
            // cards usable.
            return !EnduranceController.CardIsUsed(card) || IsCardInBattleDeck(card);
        }
    }
}
