/*
 * Keeps the card screen in step with the player's deck: a fixed row of deck presenters plus a pool
 * of collection presenters, refilled on showing and whenever the player selects a deck. A click
 * goes through OnCardClicked. Outside a preview it selects a card and toggles its menu, or on a
 * second click starts a use. During a preview a click on the other side swaps the two cards
 * through SwitchCards. After a swap, refills leave the deck presenters alone until
 * UpdatePresentersAfterSwitch clears _deckSortingIsDirty and refills everything.
 */
using System;
using System.Collections.Generic;
using IXBERO.UI;
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// The card collection screen: the eight cards of a battle deck (the active deck of the player, shown again when
    /// another deck is selected) above the other cards of the collection, found ones first, then the ones not found yet. A click selects a card and opens its menu;
    /// "use" shows the card as a preview until a card on the other side (deck or collection) is clicked to swap it with;
    /// "info" and "upgrade" open the card's popup.
    /// </summary>
    public class BaseCardCollectionViewController : ViewController
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that field is assigned in the editor
        [SerializeField, Header("Cards")]
        protected BaseCollectionCardPresenter cardPrefab;
        [SerializeField]
        protected Transform topBattleDeckRow;
        [SerializeField]
        protected Transform bottomBattleDeckRow;
        [SerializeField]
        protected Transform collectionSection;
        [SerializeField]
        protected Transform notFoundSection;
        [SerializeField]
        protected CardSortOrderController sortOrderController;

        [SerializeField, Header("Preview")]
        private GameObject previewRoot;
        [SerializeField]
        private BaseCollectionCardPresenter previewCardPresenter;
        [SerializeField]
        private Animator previewAnimator;
        #pragma warning restore 0649

        /// <summary>
        /// True from a swap until UpdatePresentersAfterSwitch; while set, FillCardCollection skips
        /// FillDeck, so the deck presenters stay as they are until the preview's animation
        /// finishes.
        /// </summary>
        protected bool _deckSortingIsDirty;
        protected BaseCollectionCardPresenter _selectedCardPresenter;
        /// <summary>
        /// Unlike _selectedCardPresenter, CloseCardMenu does not clear this, so it still names the
        /// last card whose menu was opened.
        /// </summary>
        protected BaseCollectionCardPresenter _lastSelectedCardPresenter;
        /// <summary>
        /// Decides whether a card's menu and info popup offer "use"; Awake sets it to card
        /// ownership, and it is also the rule for which collection card may be swapped into the
        /// deck.
        /// </summary>
        protected Func<PlayerCard, bool> _useButtonShownPredicate;
        /// <summary>
        /// Only deck slot presenters; they are not in the pool, so refills of the collection and
        /// the new-card animation never touch them.
        /// </summary>
        protected readonly List<BaseCollectionCardPresenter> _battleDeckPresenters = new List<BaseCollectionCardPresenter>();
        protected PresenterPool _collectionPresenters;

        /// <summary>
        /// The card being placed while _isPreviewing is set; TurnOffPreview clears both together.
        /// </summary>
        private PlayerCard _cardToUse;
        private bool _isPreviewing;

        public override ViewType Type { get { return ViewType.CardCollection; } }

        protected Player Player { get { return RootController.Instance.Player; } }

        protected virtual BattleDeck BattleDeck { get { return Player.ActiveBattleDeck; } }

        protected override void Awake()
        {
            base.Awake();
            _collectionPresenters = new PresenterPool(cardPrefab);
            _useButtonShownPredicate = card => Player.OwnsCard(card.Name);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Selecting another deck refills the screen at once while it is enabled; OnDisable
            // removes the handler again.
            Player.DeckSelectedEvent += FillCardCollection;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Player.DeckSelectedEvent -= FillCardCollection;
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            // Deck presenters must exist before FillCardCollection, because FillDeck only walks
            // the presenters that already exist.
            EnsureBattleDeckPresenters();
            FillCardCollection();
        }

        protected override void OnShown()
        {
            base.OnShown();

            var newCards = Player.NewlyAddedCards;
            // Only pooled presenters that are CollectionCardPresenter instances can play the
            // animation, so new cards shown as deck slots get none.
            foreach (var presenter in _collectionPresenters.InUse)
            {
                var collectionCard = presenter as CollectionCardPresenter;
                if (collectionCard != null && newCards.Contains(presenter.Card))
                {
                    collectionCard.PlayNewCardAnimation();
                }
            }
            Player.SetNewlyAddedCardsSeen();
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            // Hiding drops an open menu and any pending use, so the screen shows again with
            // neither.
            CloseCardMenu();
            TurnOffPreview();
        }

        // Clicks

        public void OnCardClicked(BaseCollectionCardPresenter presenter)
        {
            if (_isPreviewing)
            {
                bool clickedDeckCard = _battleDeckPresenters.Contains(presenter);
                // A swap needs a click on the side opposite to _cardToUse and on another card; any
                // other click during a preview is ignored, and the method returns either way, so a
                // preview never selects.
                if (clickedDeckCard != IsCardInBattleDeck(_cardToUse) && presenter.Card != _cardToUse)
                {
                    if (clickedDeckCard)
                    {
                        // An empty deck slot holds a null card, so it passes the check; its index
                        // is then at or past the deck's count and SwitchCards appends. Example: a
                        // deck of 7 cards and a click on slot 7 adds the card.
                        SwitchCards(_battleDeckPresenters.IndexOf(presenter), _cardToUse);
                    }
                    else if (_useButtonShownPredicate(presenter.Card))
                    {
                        // The card being used is in the deck here, so its index is valid and the
                        // clicked collection card takes its place, if the predicate allows it.
                        SwitchCards(BattleDeck.IndexOf(_cardToUse), presenter.Card);
                    }
                }
                return;
            }

            if (!CardCanBeClicked(presenter))
            {
                return;
            }

            // A second click on the card whose menu is open starts a use when the card may be
            // double-clicked; otherwise SelectCard closes the menu.
            if (presenter == _selectedCardPresenter && DoubleClickAllowed(presenter.Card))
            {
                UseCard(presenter.Card);
                return;
            }

            SelectCard(presenter);
        }

        public void UseCard(PlayerCard card)
        {
            CloseCardMenu();
            _cardToUse = card;
            // Where the card sits picks the preview variant; subclasses can override the two
            // variants separately.
            if (IsCardInBattleDeck(card))
            {
                TurnOnPreviewFromDeck();
            }
            else
            {
                TurnOnPreviewFromCollection();
            }
        }

        public void CancelUseCard()
        {
            TurnOffPreview();
        }

        public void OpenCardPopup(BaseCollectionCardPresenter presenter)
        {
            CloseCardMenu();
            // Show returns the view as a base type; the cast assumes the CardInfo view is a
            // CardInfoViewController.
            var cardInfo = (CardInfoViewController)UIBehaviourSingleton<NavigationController>.Instance.Show(ViewType.CardInfo);
            cardInfo.Init(presenter.Card, _useButtonShownPredicate);
        }

        // Preview

        public virtual void TurnOffPreview()
        {
            _isPreviewing = false;
            _cardToUse = null;
            previewRoot.SetActive(false);
        }

        public void UpdatePresentersAfterSwitch()
        {
            // Cleared before the refill so that FillDeck runs again and the deck presenters show
            // the new deck.
            _deckSortingIsDirty = false;
            FillCardCollection();
        }

        protected virtual void TurnOnPreviewFromCollection()
        {
            TurnOnPreview();
        }

        protected virtual void TurnOnPreviewFromDeck()
        {
            TurnOnPreview();
        }

        private void TurnOnPreview()
        {
            _isPreviewing = true;
            previewRoot.SetActive(true);
            // Init before SetCard, the same order InitCard uses for the other presenters.
            previewCardPresenter.Init(this);
            previewCardPresenter.SetCard(_cardToUse);
        }

        /// <summary>
        /// Puts the card into the deck at the index (or after its cards); the preview's use animation then calls
        /// TurnOffPreview and UpdatePresentersAfterSwitch.
        /// </summary>
        private void SwitchCards(int deckIndex, PlayerCard card)
        {
            if (deckIndex < BattleDeck.Count)
            {
                BattleDeck[deckIndex] = card;
            }
            else
            {
                BattleDeck.Add(card);
            }

            // Keeps a refill triggered in the meantime from redrawing the deck presenters before
            // the animation ends.
            _deckSortingIsDirty = true;
            Player.OnDeckChanged();
            previewAnimator.SetTrigger("Use");
        }

        // Selection

        protected virtual void SelectCard(BaseCollectionCardPresenter presenter)
        {
            if (presenter == _selectedCardPresenter)
            {
                CloseCardMenu();
            }
            else
            {
                OpenCardMenu(presenter);
            }
        }

        protected virtual void OpenCardMenu(BaseCollectionCardPresenter presenter)
        {
            // Closing first keeps at most one menu open.
            CloseCardMenu();
            _lastSelectedCardPresenter = presenter;
            _selectedCardPresenter = presenter;

            bool useButtonShown = _useButtonShownPredicate(presenter.Card);
            var collectionCard = presenter as CollectionCardPresenter;
            if (collectionCard != null)
            {
                // Collection presenters get a third flag that shows "upgrade" only for an owned
                // card that can level up.
                collectionCard.OpenMenu(useButtonShown, true, presenter.PlayerOwnsCard && presenter.Card.CanLevelUp());
            }
            else
            {
                presenter.OpenMenu(useButtonShown, true);
            }
        }

        protected void CloseCardMenu()
        {
            if (_selectedCardPresenter != null)
            {
                _selectedCardPresenter.CloseMenu();
                _selectedCardPresenter = null;
            }
        }

        protected virtual bool CardCanBeClicked(BaseCollectionCardPresenter clickedCard)
        {
            return clickedCard.CanBeClicked;
        }

        protected virtual bool DoubleClickAllowed(PlayerCard card)
        {
            return Player.OwnsCard(card.Name);
        }

        // Filling

        protected virtual void InitCard(PlayerCard card, BaseCollectionCardPresenter cardPresenter)
        {
            // Presenters are reused across refills, so each one is reset: new card, DPS icon shown
            // only when sorting by damage per second, menu closed.
            cardPresenter.Init(this);
            cardPresenter.SetCard(card);
            cardPresenter.ToggleDpsIcon(sortOrderController.CurrentSortOrder == SortCriterium.DamagePerSecond);
            cardPresenter.CloseMenu();
        }

        protected virtual void EnsureBattleDeckPresenters()
        {
            // Creates only the missing presenters, so repeated showings add none; indices 0 to 3
            // go to the top row, the rest to the bottom row.
            while (_battleDeckPresenters.Count < Constants.BattleDeckSize)
            {
                var cardPresenter = Instantiate(cardPrefab);
                cardPresenter.transform.SetParent(_battleDeckPresenters.Count < 4 ? topBattleDeckRow : bottomBattleDeckRow, false);
                _battleDeckPresenters.Add(cardPresenter);
            }
        }

        protected virtual void FillCardCollection()
        {
            if (!_deckSortingIsDirty)
            {
                FillDeck();
            }

            // All pooled presenters are taken back first and handed out again in display order;
            // any not handed out are hidden at the end.
            _collectionPresenters.ReturnAll(null);

            var foundCards = new List<PlayerCard>(Player.FoundCardCollection);
            // Found cards already in the deck are left out, as the deck row shows them; not-found
            // cards are not filtered this way.
            foundCards.RemoveAll(IsCardInBattleDeck);
            foundCards.Sort(OwnedCardComparer);
            FillList(foundCards.ConvertAll(x => x.Name), collectionSection);

            var notFoundCards = new List<PlayerCard>(Player.NotFoundCardCollection);
            notFoundCards.Sort(OwnedCardComparer);
            FillList(notFoundCards.ConvertAll(x => x.Name), notFoundSection);

            foreach (var presenter in _collectionPresenters.Available)
            {
                presenter.gameObject.SetActive(false);
            }
        }

        protected void FillDeck()
        {
            for (int i = 0; i < _battleDeckPresenters.Count; i++)
            {
                // Slots past the deck's count get a null card, which is what lets a preview click
                // on an empty slot append.
                InitCard(i < BattleDeck.Count ? BattleDeck[i] : null, _battleDeckPresenters[i]);
            }
        }

        protected void FillList(List<string> cardNames, Transform section)
        {
            foreach (var cardName in cardNames)
            {
                var presenter = _collectionPresenters.Get();
                presenter.transform.SetParent(section, false);
                // A reused presenter may already be a child of this section, where SetParent alone
                // would not move it; moving it last makes the order on screen match the sorted
                // list.
                presenter.transform.SetSiblingIndex(section.childCount - 1);
                presenter.gameObject.SetActive(true);
                InitCard(Player.GetCardByName(cardName), presenter);
            }
        }

        protected bool IsCardInBattleDeck(PlayerCard card)
        {
            return BattleDeck.Contains(card);
        }

        /// <summary>
        /// Orders cards by the chosen stat, then by name.
        /// </summary>
        protected int OwnedCardComparer(PlayerCard lhs, PlayerCard rhs)
        {
            int result = GetSortValue(lhs).CompareTo(GetSortValue(rhs));
            // Ascending by the chosen stat; ties go by ordinal name, so cards with equal values
            // keep a fixed order on every refill. Example: two cards costing 3 energy sort
            // "Archer" before "Knight".
            return result != 0 ? result : string.CompareOrdinal(lhs.Name, rhs.Name);
        }

        private float GetSortValue(PlayerCard card)
        {
            switch (sortOrderController.CurrentSortOrder)
            {
                case SortCriterium.DeployTime: return card.DeploymentDurationInSeconds;
                case SortCriterium.Health: return card.Health;
                case SortCriterium.AttackTime: return card.AttackCooldownDurationInSeconds;
                case SortCriterium.Damage: return card.Attack;
                case SortCriterium.DamagePerSecond: return card.DamagePerSecond;
                // Any sort order not listed, including the default, sorts by energy cost.
                default: return card.EnergyCost;
            }
        }

        /// <summary>
        /// The collection's card presenters: made from the prefab when none is free, returned all at once on a refill.
        /// </summary>
        protected class PresenterPool
        {
            private readonly BaseCollectionCardPresenter _prefab;
            private readonly List<BaseCollectionCardPresenter> _available = new List<BaseCollectionCardPresenter>();
            private readonly List<BaseCollectionCardPresenter> _inUse = new List<BaseCollectionCardPresenter>();

            public PresenterPool(BaseCollectionCardPresenter prefab)
            {
                _prefab = prefab;
            }

            public IList<BaseCollectionCardPresenter> Available { get { return _available; } }

            public IList<BaseCollectionCardPresenter> InUse { get { return _inUse; } }

            public BaseCollectionCardPresenter Get()
            {
                BaseCollectionCardPresenter presenter;
                if (_available.Count > 0)
                {
                    // Taking the last free presenter keeps the removal cheap.
                    presenter = _available[_available.Count - 1];
                    _available.RemoveAt(_available.Count - 1);
                }
                else
                {
                    // New presenters are made without a parent; FillList parents and activates
                    // them.
                    presenter = Instantiate(_prefab);
                }
                _inUse.Add(presenter);
                return presenter;
            }

            /// <summary>
            /// Makes every presenter available again, calling onReturn (if any) with each.
            /// </summary>
            public void ReturnAll(Action<BaseCollectionCardPresenter> onReturn)
            {
                // Presenters are only moved to the free list here, not deactivated;
                // FillCardCollection hides the ones it does not reuse.
                foreach (var presenter in _inUse)
                {
                    if (onReturn != null)
                    {
                        onReturn(presenter);
                    }
                    _available.Add(presenter);
                }
                _inUse.Clear();
            }
        }
    }
}
