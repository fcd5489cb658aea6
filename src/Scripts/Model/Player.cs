/*
 * Holds a player's saved progress (level, experience, coins, diamonds, battle counts, owned and
 * unowned cards and three battle decks) and converts it to and from a string-keyed dictionary. The
 * constructor builds everything through Deserialize, which rebuilds the unowned card list from the
 * full list of card names and then reapplies the saved deck selection. Methods that change state
 * then raise one of several change events, and each of those also raises StatsChangedEvent. The
 * player subscribes to each owned card's progress and level events and to the properties manager,
 * and Delete must be called to drop those subscriptions.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core.Utilities;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using MELROREN.Track;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MELROREN.Model
{
    /// <summary>
    /// Implements IController so its owner can call Delete to detach it from the card and
    /// properties events it subscribes to.
    /// </summary>
    public class Player : IController
    {
        #region Constants

        /// <summary>
        /// Keys under which Serialize writes and Deserialize reads each field; renaming one leaves
        /// values saved under the old key unread, so Deserialize falls back to its default.
        /// </summary>
        private const string LevelKey = "Level";
        /// <summary>
        /// Experience is stored under the key Progress, not Experience.
        /// </summary>
        private const string ExperienceKey = "Progress";
        private const string CoinsKey = "Coins";
        private const string DiamondsKey = "Diamonds";
        private const string TrophiesKey = "Trophies";
        private const string BattlesWonKey = "BattlesWon";
        private const string BattlesLostKey = "BattlesLost";
        private const string FoundCollectionKey = "FoundCollection";
        private const string BattleDeckAKey = "BattleDeckA";
        private const string BattleDeckBKey = "BattleDeckB";
        private const string BattleDeckCKey = "BattleDeckC";
        private const string ActiveDeckIndexKey = "ActiveDeckIndex";
        private const string ActiveDeckPowerKey = "ActiveDeckPower";
        private const string NewlyAddedCardNamesKey = "NewlyAddedCardNames";
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Takes a dictionary produced by Serialize; keys missing from it fall back to the defaults
        /// in Deserialize.
        /// </summary>
        public Player(Dictionary<string, object> storage)
        {
            // Created before Deserialize, which reads the start coin and diamond defaults through
            // it.
            PlayerProperties = new PlayerProperties();
            Deserialize(storage);
            // Subscribed last. Delete removes this handler; until then the properties manager's
            // event keeps a reference to this player.
            RootController.Instance.PropertiesManager.PropertyChangedEvent += OnPropertyChanged;
        }

        #endregion

        #region Event firing and handling methods

        public delegate void StatsChangedEventHandler();

        public event StatsChangedEventHandler StatsChangedEvent;

        /// <summary>
        /// Raised directly after an XP gain that causes no level-up, and by every other Fire method
        /// after its own event.
        /// </summary>
        private void FireStatsChangedEvent()
        {
            if (StatsChangedEvent != null) { StatsChangedEvent(); }
        }

        public delegate void CurrenciesChangedEventHandler();

        public event CurrenciesChangedEventHandler CurrenciesChangedEvent;

        private void FireCurrenciesChangedEvent()
        {
            if (CurrenciesChangedEvent != null) { CurrenciesChangedEvent(); }
            FireStatsChangedEvent();
        }

        public delegate void LevelChangedEventHandler(int oldLevel, int newLevel);

        public event LevelChangedEventHandler LevelChangedEvent;

        /// <summary>
        /// Passes the level before and after the change; AddLevel only calls it with values one
        /// apart.
        /// </summary>
        private void FireLevelChangedEvent(int oldLevel, int newLevel)
        {
            if (LevelChangedEvent != null) { LevelChangedEvent(oldLevel, newLevel); }
            FireStatsChangedEvent();
        }

        public delegate void CardsChangedEventHandler();

        public event CardsChangedEventHandler CardsChangedEvent;

        private void FireCardsChangedEvent()
        {
            if (CardsChangedEvent != null) { CardsChangedEvent(); }
            FireStatsChangedEvent();
        }

        public delegate void DeckChangedEventHandler();

        public event DeckChangedEventHandler DeckChangedEvent;

        private void FireDeckChangedEvent()
        {
            if (DeckChangedEvent != null) { DeckChangedEvent(); }
            FireStatsChangedEvent();
        }

        public delegate void DeckSelectedEventHandler();

        public event DeckSelectedEventHandler DeckSelectedEvent;

        private void FireDeckSelectedEvent()
        {
            if (DeckSelectedEvent != null) { DeckSelectedEvent(); }
            FireStatsChangedEvent();
        }
        
        #endregion

        #region Properties
        
        public int Level { get; private set; }

        /// <summary>
        /// Looked up from PlayerProperties for the current Level on each read, so it follows
        /// level-ups and a rebuilt PlayerProperties without extra state.
        /// </summary>
        public float MaxHealth
        {
            get { return PlayerProperties.GetPlayerHealthAtLevel(Level); }
        }

        /// <summary>
        /// A running total that is not reduced on level-up; AddXP compares it directly with the
        /// threshold for the next level.
        /// </summary>
        public long Experience { get; private set; }

        public long Coins { get; private set; }

        public long Diamonds { get; private set; }

        public long Trophies { get; private set; }

        public long BattlesWon { get; private set; }

        public long BattlesLost { get; private set; }

        public long TournamentBattlesWon { get; private set; }

        public long TournamentBattlesLost { get; private set; }

        public PlayerProperties PlayerProperties { get; private set; }

        /// <summary>
        /// Owned cards. Deserialize subscribes to each one, and PopulateNotFoundCardCollection
        /// sorts the list by name in place.
        /// </summary>
        public List<PlayerCard> FoundCardCollection { get; private set; }

        /// <summary>
        /// A fresh PlayerCard for every name in CardProperties.AllCardNames that is not in
        /// FoundCardCollection; DiscoverCard moves cards from here to FoundCardCollection.
        /// </summary>
        public List<PlayerCard> NotFoundCardCollection { get; private set; }

        /// <summary>
        /// A copy of the owned cards with each card of the active deck removed once, so callers can
        /// change the result without touching FoundCardCollection.
        /// </summary>
        public List<PlayerCard> FoundUnchosenCardCollectionInActiveDeck
        {
            get
            {
                List<PlayerCard> unchosenCards = new List<PlayerCard>(FoundCardCollection);
                foreach (PlayerCard card in ActiveBattleDeck) { unchosenCards.Remove(card); }
                return unchosenCards;
            }
        }

        /// <summary>
        /// Maps ActiveDeckIndex 0, 1 and 2 to decks A, B and C; any other index gives null.
        /// </summary>
        public BattleDeck ActiveBattleDeck
        {
            get
            {
                switch (ActiveDeckIndex)
                {
                    case 0:
                        return BattleDeckA;
                    case 1:
                        return BattleDeckB;
                    case 2:
                        return BattleDeckC;
                    default:
                        return null;
                }
            }
        }

        public BattleDeck BattleDeckA { get; private set; }
        public BattleDeck BattleDeckB { get; private set; }
        public BattleDeck BattleDeckC { get; private set; }

        /// <summary>
        /// Set only by SelectDeck and Deserialize. There is no public setter, so any change of
        /// selection passes through SelectDeck's checks and event.
        /// </summary>
        private int _activeDeckIndex;

        public int ActiveDeckIndex
        {
            get { return _activeDeckIndex; }
        }

        /// <summary>
        /// Stored and saved exactly as UpdateDeckPower gives it; nothing here computes it.
        /// </summary>
        public int ActiveDeckPower { get; private set; }

        /// <summary>
        /// Owned cards whose names are still in NewlyAddedCardNames; SetNewlyAddedCardsSeen empties
        /// that list and so empties this result.
        /// </summary>
        public IList<PlayerCard> NewlyAddedCards
        {
            get
            {
                return FoundCardCollection.Where(x => NewlyAddedCardNames.Contains(x.Name));
            }
        }

        /// <summary>
        /// AddCard and AddResourceBatch add each name at most once, and the list is saved with the
        /// player.
        /// </summary>
        private List<string> NewlyAddedCardNames { get; set; }

        #endregion

        #region Card collection methods

        /// @pre CardExistsInCollection(cardName) == true
        /// @pre GetCardLevel(cardName) == 1
        /// @post GetCardLevel(cardName) == 1
        private PlayerCard DiscoverCard(string cardName, CardFoundSource source, long additionalProgress = 0)
        {
            // Only unowned cards are searched, so a name that is already owned logs an error and
            // returns null instead of being discovered twice.
            PlayerCard discoveredCard = FindByName(NotFoundCardCollection, cardName);
            if (discoveredCard == null)
            {
                Debug.LogErrorFormat("Card not found : {0}", cardName);
                return null;
            }

            return DiscoverCard(discoveredCard, source, additionalProgress);
        }

        /// <summary>
        /// Moves the card between the collections, sets its progress to 1 and then adds
        /// additionalProgress. A caller that wants a total of N therefore passes N - 1: AddCard
        /// with progress 3 passes 2, and the card ends at 1 + 2 = 3.
        /// </summary>
        private PlayerCard DiscoverCard(PlayerCard card, CardFoundSource source, long additionalProgress)
        {
            NotFoundCardCollection.Remove(card);
            FoundCardCollection.Add(card);

            // Adds the difference to 1 rather than a fixed amount, so the result is 1 whatever
            // progress the unowned card carried (0 gives +1, 2 gives -1).
            card.AddProgress(1 - card.Progress);

            // Add the card to each of the Battle decks that isn't fully stocked yet
            foreach (BattleDeck deck in new[] {BattleDeckA, BattleDeckB, BattleDeckC})
            {
                // Every short deck gets the card, not only the active one, so cards discovered
                // while decks are short fill all three decks together.
                if (deck.Count < Constants.BattleDeckSize)
                {
                    deck.Add(card);

                    // If the current battle deck isn't full yet, fire the event to update the UI as required
                    if (deck == ActiveBattleDeck)
                    {
                        FireDeckChangedEvent();
                    }
                }
            }

            if (additionalProgress > 0)
            {
                card.AddProgress(additionalProgress);
            }

            // Subscribed after the progress changes above, so those changes raise no
            // CardsChangedEvent here; AddCard and AddResourceBatch raise it themselves.
            StartListeningToCard(card);

            // The feed is notified only for Epic and Legendary cards and only while logged in; the
            // caller's source is passed along.
            if (RootController.Instance.GameSparksControllerForever.Authenticator.IsLoggedIn)
            {
                if (card.Rarity == CardProperties.CardRarity.Epic || card.Rarity == CardProperties.CardRarity.Legendary)
                {
                    RootController.Instance.GameSparksControllerForever.FeedController.NotifyCardUnlocked(card.Properties.BaseKey, source);
                }
            }
            
            return card;
        }

        /// <summary>
        /// Must be paired with StopListeningToCard, because subscribing twice would raise
        /// CardsChangedEvent twice for each change.
        /// </summary>
        private void StartListeningToCard(PlayerCard card)
        {
            card.ProgressChangedEvent += FireCardsChangedEvent;
            card.LevelChangedEvent += OnCardLevelChanged;
        }

        private void StopListeningToCard(PlayerCard card)
        {
            card.ProgressChangedEvent -= FireCardsChangedEvent;
            card.LevelChangedEvent -= OnCardLevelChanged;
        }

        /// <summary>
        /// Rebuilds PlayerProperties when the properties manager reports a value change under
        /// PlayerProperties.BaseKey, so MaxHealth and the XP helpers read the new values. Other
        /// keys and other kinds of change are ignored.
        /// </summary>
        private void OnPropertyChanged(string property, PropertyChange change)
        {
            if (property == PlayerProperties.BaseKey && change == PropertyChange.ValueChanged)
            {
                PlayerProperties = new PlayerProperties();
            }
        }

        /// <summary>
        /// Every level change notifies card listeners, but only upgrades (to greater than from) are
        /// posted to the feed, and only while logged in.
        /// </summary>
        private void OnCardLevelChanged(PlayerCard card, int from, int to)
        {
            FireCardsChangedEvent();

            if (to > from && RootController.Instance.GameSparksControllerForever.Authenticator.IsLoggedIn)
            {
                RootController.Instance.GameSparksControllerForever.FeedController.NotifyCardUpgraded(card.Properties.BaseKey, card.Level);
            }
        }

        #endregion

        #region Player level property helpers

        /// <summary>
        /// The threshold Experience must reach for the next level; -1 once Level has reached
        /// PlayerProperties.MaxLevel.
        /// </summary>
        public long XPForNextLevel
        {
            get
            {
                int level = Level;
                if (level < PlayerProperties.MaxLevel)
                {
                    return PlayerProperties.GetXPNeededForLevel(level + 1);
                }
                return -1;
            }
        }

        /// <summary>
        /// The threshold of the level below the current one; -1 at level 1, where there is none.
        /// </summary>
        public long XPForPreviousLevel
        {
            get
            {
                int level = Level;
                if (level > 1)
                {
                    return PlayerProperties.GetXPNeededForLevel(level - 1);
                }
                return -1;
            }
        }

        public long XPForCurrentLevel
        {
            get { return PlayerProperties.GetXPNeededForLevel(Level); }
        }

        #endregion
        
        #region IController implementation

        /// <summary>
        /// Undoes the card subscriptions made by DiscoverCard and Deserialize and the properties
        /// subscription made by the constructor. Handlers attached to the player's own events stay
        /// attached.
        /// </summary>
        public void Delete()
        {
            foreach (PlayerCard card in FoundCardCollection)
            {
                StopListeningToCard(card);
            }

            RootController.Instance.PropertiesManager.PropertyChangedEvent -= OnPropertyChanged;
        }

        #endregion

        #region Player data methods

        /// <summary>
        /// An index of Constants.DeckCount or more is logged and ignored.
        /// </summary>
        public void SelectDeck(int index)
        {
            if (index >= Constants.DeckCount)
            {
                Debug.LogFormat("[Player] Not able to select a deck with index equal or larger than Constants.DeckCount ({0}).", Constants.DeckCount);
                return;
            }

            // Computed before the assignment, so reselecting the current deck still fixes up its
            // cards but raises no DeckSelectedEvent.
            bool changed = _activeDeckIndex != index;
            _activeDeckIndex = index;

            // Ensure that the deck is filled with cards
            if (ActiveBattleDeck.Count != Constants.BattleDeckSize && _activeDeckIndex != 0)
            {
                // A short deck B or C is replaced by a copy of deck A's cards. For example,
                // selecting C while it holds fewer than BattleDeckSize cards leaves it holding A's
                // cards. Deck A itself is left short.
                ActiveBattleDeck.Clear();
                foreach (PlayerCard card in BattleDeckA)
                {
                    ActiveBattleDeck.Add(card);
                }
            }

            if (changed)
            {
                FireDeckSelectedEvent();
            }
        }

        /// <summary>
        /// Only stores the value and raises no event, so listeners see the new value only when they
        /// next read it.
        /// </summary>
        public void UpdateDeckPower(int deckPower)
        {
            ActiveDeckPower = deckPower;
        }

        /// <summary>
        /// Ignored at MaxLevel. One call raises Level by at most one; if the total crosses two
        /// thresholds, the second level comes on a later AddXP call that finds Experience still
        /// past the next threshold.
        /// </summary>
        public void AddXP(int experience)
        {
            int level = Level;

            // Don't add XP when we're already maxed
            if (level == PlayerProperties.MaxLevel) { return; }

            Experience += experience;

            if (Experience >= XPForNextLevel)
            {
                // AddLevel raises LevelChangedEvent, which also raises StatsChangedEvent, so only
                // the else branch raises it directly.
                AddLevel();
            }
            else { FireStatsChangedEvent(); }
        }

        /// @pre coins > 0
        /// @post GetCoins() > old ( Coins )
        public void AddCoins(int coins)
        {
            // Raises CurrenciesChangedEvent and then StatsChangedEvent.
            Coins += coins;
            FireCurrenciesChangedEvent();
        }

        public void AddDiamonds(int diamonds)
        {
            Diamonds += diamonds;
            FireCurrenciesChangedEvent();
        }

        public void SpendCoins(int coins)
        {
            // Asking to spend more than is held logs an error and leaves Coins, GameStats and the
            // events untouched.
            if (Coins < coins)
            {
                Debug.LogErrorFormat("Cannot spend {0} coins, only have {1}", coins, Coins);
                return;
            }

            Coins -= coins;
            // The spend total in GameStats grows only when a spend succeeds.
            RootController.Instance.GameStats.CoinsSpent += coins;
            FireCurrenciesChangedEvent();
        }

        public void SpendDiamonds(int diamonds)
        {
            // Same rule as SpendCoins: asking for more than is held logs an error and changes
            // nothing.
            if (Diamonds < diamonds)
            {
                Debug.LogErrorFormat("Cannot spend {0} diamonds, only have {1}", diamonds, Diamonds);
                return;
            }

            Diamonds -= diamonds;
            RootController.Instance.GameStats.DiamondsSpent += diamonds;
            FireCurrenciesChangedEvent();
        }

        /// <summary>
        /// An owned card just gains progress, and its own ProgressChangedEvent handler raises
        /// CardsChangedEvent. A new card is discovered with a total progress equal to progress and
        /// is marked as newly added.
        /// </summary>
        public void AddCard(string cardName, CardFoundSource source, long progress = 1L)
        {
            PlayerCard card = FindByName(FoundCardCollection, cardName);
            if (card != null)
            {
                card.AddProgress(progress);
                return;
            }

            // Read before discovery because DiscoverCard may fill the active deck; if the deck was
            // short beforehand, DeckChangedEvent is raised after CardsChangedEvent.
            bool needsIncompleteFiring = ActiveBattleDeck.Count < Constants.BattleDeckSize;

            card = DiscoverCard(cardName, source, progress - 1);

            if (!NewlyAddedCardNames.Contains(cardName))
            {
                NewlyAddedCardNames.Add(cardName);
            }
            FireCardsChangedEvent();

            if (needsIncompleteFiring)
            {
                FireDeckChangedEvent();
            }
        }

        /// <summary>
        /// Names that are not owned are ignored. Only progress is removed, never the card itself.
        /// </summary>
        public void RemoveCard(string cardName, int progress)
        {
            PlayerCard foundCard = FindByName(FoundCardCollection, cardName);
            if (foundCard == null)
            {
                return;
            }

            // Keeps at least one point of progress. With Progress 5, a request of 10 is clamped to
            // 4 and leaves 1; a negative request becomes 0.
            progress = Mathf.Clamp(progress, 0, (int) foundCard.Progress - 1);

            foundCard.AddProgress(-progress);
        }

        /// <summary>
        /// Returns the owned card first, else the unowned one, else null when the name is in
        /// neither list.
        /// </summary>
        public PlayerCard GetCardByName(string cardName)
        {
            PlayerCard found = FindByName(FoundCardCollection, cardName);
            if (found != null) { return found; }
            return FindByName(NotFoundCardCollection, cardName);
        }

        /// <summary>
        /// Only FoundCardCollection counts, so a name that exists only as an unowned card gives
        /// false.
        /// </summary>
        public bool OwnsCard(string cardName)
        {
            PlayerCard found = FindByName(FoundCardCollection, cardName);
            return found != null;
        }

        /// @post GetLevel() >= old(GetLevel())
        public void AddLevel()
        {
            // Does nothing at or above MaxLevel. Experience is not changed here, so calling this
            // directly bypasses the XP threshold.
            int level = Level;
            if (level >= PlayerProperties.MaxLevel)
            {
                return;
            }

            Level++;

            FireLevelChangedEvent(level, Level);

            // Tracked after the event, with the new level as the only argument.
            MonoBehaviourSingleton<Tracking>.Instance.TrackEvent(EventIDs.Levelup, new object[] {Level});
        }

        public void OnBattleEnded(BattleResult result)
        {
            // A win adds the checkpoint's coin reward plus result.GoodyCoins, while a loss only
            // counts the defeat. In both cases currency and stats listeners are told once at the
            // end, after the tracking call.
            CheckpointData checkpoint = result.Checkpoint;
            if (result.PlayerWon)
            {
                BattlesWon++;
                Coins += checkpoint.Properties.CoinRewardAmount;

                Coins += result.GoodyCoins;

                MonoBehaviourSingleton<Tracking>.Instance.TrackEvent(EventIDs.ArenaVictory, new object[] {checkpoint.GlobalCheckpointIndex});
            }
            else
            {
                BattlesLost++;
                MonoBehaviourSingleton<Tracking>.Instance.TrackEvent(EventIDs.ArenaDefeat, new object[] {checkpoint.GlobalCheckpointIndex});
            }

            FireCurrenciesChangedEvent();
        }

        public void SetNewlyAddedCardsSeen()
        {
            if (NewlyAddedCardNames.Count > 0)
            {
                NewlyAddedCardNames.Clear();
            }
        }

        public IList<PlayerCard> GetUpgradableCards()
        {
            // Coins is read once, and each card is tested against the full balance separately.
            // With 100 coins, two cards that each cost 60 are both returned although only one can
            // be paid for.
            long ownedCoins = Coins;
            return FoundCardCollection.Where(x => x.CanLevelUp() && x.UpgradeCostCoins <= ownedCoins);
        }

        /// <summary>
        /// Gathers diamonds, coins and per-card progress so that AddResourceBatch can apply them in
        /// one call.
        /// </summary>
        public class ResourceBatch
        {
            public ResourceBatch()
            {
                CardProgress = new Dictionary<string, long>();
            }

            public int Diamonds { get; set; }
            public int Coins { get; set; }
            public Dictionary<string, long> CardProgress { get; private set; }

            public void AddCard(string card, long progress)
            {
                // Progress for a repeated card name adds up: AddCard("x", 2) followed by
                // AddCard("x", 3) stores 5.
                if (CardProgress.ContainsKey(card)) { CardProgress[card] += progress; }
                else { CardProgress[card] = progress; }
            }
        }

        /// <summary>
        /// Applies the whole batch before raising any events, so listeners see the final state once
        /// rather than after each card.
        /// </summary>
        public void AddResourceBatch(ResourceBatch batch, CardFoundSource source)
        {
            // Added directly rather than through AddCoins and AddDiamonds, each of which would
            // raise events.
            Diamonds += batch.Diamonds;
            Coins += batch.Coins;

            foreach (var batchCard in batch.CardProgress)
            {
                string cardName = batchCard.Key;
                long cardProgress = batchCard.Value;

                PlayerCard card = FindByName(FoundCardCollection, cardName);
                if (card != null)
                {
                    // Unsubscribed around AddProgress so the card's progress event does not raise
                    // CardsChangedEvent for each card; the single event below covers them all.
                    StopListeningToCard(card);
                    card.AddProgress(cardProgress);
                    StartListeningToCard(card);
                }
                else
                {
                    // Same N - 1 rule as AddCard, so a new card ends with exactly the progress
                    // given in the batch.
                    card = DiscoverCard(cardName, source, cardProgress - 1);
                    if (!NewlyAddedCardNames.Contains(cardName))
                    {
                        NewlyAddedCardNames.Add(cardName);
                    }
                }
            }

            // Currency events fire only when a positive amount was added, and card events only
            // when the batch named at least one card.
            if (batch.Coins > 0 || batch.Diamonds > 0)
            {
                FireCurrenciesChangedEvent();
            }

            if (batch.CardProgress.Count > 0)
            {
                FireCardsChangedEvent();
            }
        }

        /// @post Game.BattleDeckA.Count == C.DECK_SIZE
        /// @post Game.BattleDeckB.Count == C.DECK_SIZE
        /// @post Game.BattleDeckC.Count == C.DECK_SIZE
        public void EnsureDeckSizes()
        {
            // Filled in the order A, B, C. A default-deck card discovered while filling one deck
            // is also added by DiscoverCard to any later deck that is still short.
            EnsureDeckSize(BattleDeckA);
            EnsureDeckSize(BattleDeckB);
            EnsureDeckSize(BattleDeckC);
        }

        /// <summary>
        /// Lets code that edits a deck directly raise DeckChangedEvent and StatsChangedEvent.
        /// </summary>
        public void OnDeckChanged()
        {
            FireDeckChangedEvent();
        }

        #endregion

        #region (De)serialisation

        /// <summary>
        /// Writes the same keys that Deserialize reads. Decks are stored as card names, and
        /// NotFoundCardCollection is not stored because Deserialize rebuilds it.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> storage = new Dictionary<string, object>();

            StorageHelpers.DictionaryField.Set<int>(storage, LevelKey, Level);
            StorageHelpers.DictionaryField.Set<long>(storage, ExperienceKey, Experience);
            StorageHelpers.DictionaryField.Set<long>(storage, CoinsKey, Coins);
            StorageHelpers.DictionaryField.Set<long>(storage, DiamondsKey, Diamonds);
            StorageHelpers.DictionaryField.Set<long>(storage, TrophiesKey, Trophies);
            StorageHelpers.DictionaryField.Set<long>(storage, BattlesWonKey, BattlesWon);
            StorageHelpers.DictionaryField.Set<long>(storage, BattlesLostKey, BattlesLost);
            StorageHelpers.DictionaryField.Set<List<object>>(storage, FoundCollectionKey, StorageHelpers.SubListDictionary<PlayerCard>.ToStorage(FoundCardCollection));
            StorageHelpers.DictionaryField.Set<List<object>>(storage, BattleDeckAKey, StorageHelpers.SubList<string>.ToStorage(BattleDeckA.ToCardNames()));
            StorageHelpers.DictionaryField.Set<List<object>>(storage, BattleDeckBKey, StorageHelpers.SubList<string>.ToStorage(BattleDeckB.ToCardNames()));
            StorageHelpers.DictionaryField.Set<List<object>>(storage, BattleDeckCKey, StorageHelpers.SubList<string>.ToStorage(BattleDeckC.ToCardNames()));
            StorageHelpers.DictionaryField.Set<int>(storage, ActiveDeckIndexKey, _activeDeckIndex);
            StorageHelpers.DictionaryField.Set<int>(storage, ActiveDeckPowerKey, ActiveDeckPower);
            StorageHelpers.DictionaryField.Set<List<object>>(storage, NewlyAddedCardNamesKey, StorageHelpers.SubList<string>.ToStorage(NewlyAddedCardNames));

            return storage;
        }

        #endregion

        #region Misc

        /// <summary>
        /// Matches the exact name and returns the first matching card, or null if there is none.
        /// </summary>
        private PlayerCard FindByName(IList<PlayerCard> list, string cardName)
        {
            return list.Find(candidate => candidate.Name == cardName);
        }

        /// <summary>
        /// Removes null entries, then either trims a deck that is over BattleDeckSize to its first
        /// BattleDeckSize cards or tops up a short deck with random owned cards not already in it.
        /// </summary>
        private void EnsureDeckSize(BattleDeck deck)
        {
            deck.RemoveAll(card => card == null);

            if (deck.Count == Constants.BattleDeckSize)
            {
                return;
            }

            if (deck.Count > Constants.BattleDeckSize)
            {
                Debug.LogErrorFormat("The player's battle deck has too many cards ({0}/{1}). I'll remove the excess. Deck:\n{2}", deck.Count, Constants.BattleDeckSize, string.Join("\n", deck.ConvertAll(card => card.Name).ToArray()));
                deck.RemoveRange(Constants.BattleDeckSize, deck.Count - Constants.BattleDeckSize);
                return;
            }

            int num = Constants.BattleDeckSize - deck.Count;

            List<PlayerCard> candidates = FoundCardCollection.Except(deck);

            int availableCards = candidates.Count;
            // When spare owned cards cannot cover the gap, cards are discovered from
            // PlayerProperties.DefaultDeckCardNames. defaultDeckIndex is shared across iterations,
            // so each name is tried once and names already owned are skipped.
            if (num > availableCards)
            {
                // Not enough owned cards: discover cards from the default deck to make up the difference
                int defaultDeckIndex = 0;
                int missingCards = num - availableCards;
                for (int i = 0; i < missingCards; i++)
                {
                    PlayerCard missingCard = null;
                    while (missingCard == null && defaultDeckIndex < PlayerProperties.DefaultDeckCardNames.Count)
                    {
                        missingCard = NotFoundCardCollection.Find(x => x.Name == PlayerProperties.DefaultDeckCardNames[defaultDeckIndex]);
                        if (missingCard != null)
                        {
                            // DiscoverCard also adds the card to this deck if it is still short,
                            // so Count can change here.
                            DiscoverCard(missingCard, CardFoundSource.Undefined, 0);
                        }

                        ++defaultDeckIndex;
                    }
                }
            }

            deck.RemoveAll(card => card == null); // for safety's sake, one more time

            // The candidates and the shortfall are recomputed because the discoveries above may
            // have added cards to both FoundCardCollection and this deck. For example, if
            // BattleDeckSize were 8 and the deck held 5 with one spare card, two discoveries join
            // the deck and leave only 1 slot for a random pick.
            candidates = FoundCardCollection.Except(deck); // Again, for safety's sake
            num = Constants.BattleDeckSize - deck.Count;
            for (int i = 0; i < num; i++)
            {
                // Each pick is removed from the candidates, so a card enters the deck at most
                // once.
                PlayerCard chosenCard = candidates.PickRandom();
                candidates.Remove(chosenCard);
                deck.Add(chosenCard);
            }
        }

        /// <summary>
        /// A merge walk over two name-sorted lists: found names [B, D] against all names [A, B, C,
        /// D] produce new unowned cards for A and C only.
        /// </summary>
        private void PopulateNotFoundCardCollection()
        {
            List<PlayerCard> notFound = new List<PlayerCard>();

            var foundCards = FoundCardCollection;
            var allCardNames = CardProperties.AllCardNames;

            // Sorts FoundCardCollection itself, so after loading the owned cards are in name
            // order.
            foundCards.Sort((a, b) => a.Name.CompareTo(b.Name));
            allCardNames.Sort();

            int i = 0, j = 0;
            while (i < allCardNames.Count)
            {
                // Skips found names that sort before the current name, including any that are not
                // in the full list, so j only moves forward and each list is walked once.
                while (j < foundCards.Count && foundCards[j].Name.CompareTo(allCardNames[i]) < 0)
                {
                    ++j;
                }
                if (j < foundCards.Count && allCardNames[i] == foundCards[j].Name)
                {
                    ++j;
                }
                else
                {
                    notFound.Add(new PlayerCard(allCardNames[i]));
                }
                ++i;
            }

            NotFoundCardCollection = notFound;
        }

        /// <summary>
        /// Can run on a player that already has cards, so existing card subscriptions are dropped
        /// first; when called from the constructor, FoundCardCollection is still null.
        /// </summary>
        private void Deserialize(Dictionary<string, object> storage)
        {
            if (FoundCardCollection != null)
            {
                foreach (PlayerCard card in FoundCardCollection)
                {
                    StopListeningToCard(card);
                }
            }

            // The value after storage is the fallback for a missing key, so an empty dictionary
            // gives level 1, no experience and the start currencies.
            Level = StorageHelpers.DictionaryField.Get<int>(storage, 1, LevelKey);
            Experience = StorageHelpers.DictionaryField.Get<long>(storage, 0L, ExperienceKey);
            Coins = StorageHelpers.DictionaryField.Get<long>(storage, PlayerProperties.StartCoins, CoinsKey);
            Diamonds = StorageHelpers.DictionaryField.Get<long>(storage, PlayerProperties.StartDiamonds, DiamondsKey);
            Trophies = StorageHelpers.DictionaryField.Get<long>(storage, 0L, TrophiesKey);
            BattlesWon = StorageHelpers.DictionaryField.Get<long>(storage, 0L, BattlesWonKey);
            BattlesLost = StorageHelpers.DictionaryField.Get<long>(storage, 0L, BattlesLostKey);

            var collection = StorageHelpers.SubListDictionary<PlayerCard>.FromStorage(storage, FoundCollectionKey);
            FoundCardCollection = collection;

            var deck = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, BattleDeckAKey);
            BattleDeckA = new BattleDeck(deck, collection);

            deck = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, BattleDeckBKey);
            BattleDeckB = new BattleDeck(deck, collection);

            deck = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, BattleDeckCKey);
            BattleDeckC = new BattleDeck(deck, collection);

            _activeDeckIndex = StorageHelpers.DictionaryField.Get<int>(storage, 0, ActiveDeckIndexKey);
            ActiveDeckPower = StorageHelpers.DictionaryField.Get<int>(storage, 0, ActiveDeckPowerKey);

            // A missing key gives an empty list, so no cards start out marked as new.
            NewlyAddedCardNames = StorageHelpers.SubList<string>.FromStorage(StorageHelpers.DictionaryField.Get<List<object>>(storage, new List<object>(), NewlyAddedCardNamesKey));

            // Calculate not found collection from found collection
            PopulateNotFoundCardCollection();

            // Runs after the decks and collections are loaded so that a short deck B or C can be
            // refilled from deck A. The saved index already equals _activeDeckIndex, so no
            // DeckSelectedEvent fires here.
            SelectDeck(_activeDeckIndex);

            // Subscribed last, after SelectDeck and the sort, so loading raises no card events.
            foreach (PlayerCard card in FoundCardCollection)
            {
                StartListeningToCard(card);
            }
        }

        #endregion
    }
}
