/*
 * Runs a timed endurance mode split into tiers, keeping the player's tier progress, run deck, used
 * cards, end time, difficulty and pending pack reward in a dictionary that is read in the
 * constructor and written back by Serialize. Winning a battle moves the run up one tier and awards
 * a card pack drawn from that tier's reward pool. Difficulty is recomputed from the size of the
 * found card collection, but only while no run is active. A run starts lazily, on the first
 * StartBattle or right after EndRun, and that is when the end time is fixed; ResetCost then
 * shrinks in step with the time left.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core.Utilities;
using MELROREN.CardPacks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Controller
{
    public class EnduranceController : IController
    {
        private const string KeyCurrentTier = "CurrentTier";
        private const string KeyPreviousTier = "PreviousTier";
        private const string KeyUnlockedSeenByPlayer = "UnlockedSeenByPlayer";
        private const string KeyEnduranceBattleDeck = "EnduranceBattleDeck";
        private const string KeyUsedCards = "UsedCards";
        private const string KeyEndTime = "EndTime";
        private const string KeyHasStarted = "HasStarted";
        private const string KeyEvenPackReward = "EvenPackReward";
        private const string KeyCurrentDifficulty = "Difficulty";

        private readonly EnduranceModeProperties _properties;
        
        /// <summary>
        /// Names of cards knocked out during the current run; a card counts as used when its name
        /// is in this list.
        /// </summary>
        private List<string> _usedCards;
        private bool _unlockSeenByPlayer;
        /// <summary>
        /// Only set from DateTime.UtcNow in TryStartRun, or restored from its binary form in
        /// Deserialize.
        /// </summary>
        private DateTime _endTime;

        private int _currentTier;
        private bool _hasIncreasedDifficultyLevel;

        public EnduranceController(Dictionary<string, object> storage)
        {
            // Deserialize must run first because RefreshDifficulty reads the restored HasStarted
            // and CurrentDifficulty, while InitializeRewards needs _properties, which is only
            // created on the next line.
            Deserialize(storage);
            _properties = new EnduranceModeProperties();

            // A pack earned on an even tier and saved unopened in storage is applied as soon as
            // the controller is loaded.
            CollectEvenPackReward();

            RefreshDifficulty();
            // While no run is active, any change to the player's cards can move the difficulty,
            // and with it the tier count and reward pools.
            RootController.Instance.Player.CardsChangedEvent += RefreshDifficulty;
            InitializeRewards();
        }

        public event Action EnduranceSeenByPlayerChanged;

        public event Action OnCurrentTierChanged;

        public bool Completed
        {
            // TierCount depends on CurrentDifficulty, so the same index can count as completed at
            // one difficulty and not at another.
            get { return CurrentTierIndex >= TierCount; }
        }

        public int CurrentTierIndex
        {
            get { return _currentTier; }
            // Fires OnCurrentTierChanged on every assignment, even when the value does not change.
            private set
            {
                _currentTier = value;
                EventTools.Fire(OnCurrentTierChanged);
            }
        }
        
        public int CurrentTierNumber
        {
            get { return _currentTier + 1; }
        }

        public int PreviousTierIndex { get; private set; }

        public bool HasIncreasedTiers { get { return CurrentTierIndex > PreviousTierIndex; } }

        public int TierCount
        {
            get { return _properties.TierCount(CurrentDifficulty); }
        }

        public bool IsUnlocked
        {
            get { return IsFeatureEnabled && _properties.IsUnlocked(RootController.Instance.Player.Level); }
        }

        public bool IsFeatureEnabled
        {
            get { return new FeatureProperties().IsEnduranceModeEnabled; }
        }

        public int UnlockLevel
        {
            get { return _properties.EnduranceUnlockLevel; }
        }

        public bool UnlockedSeenByPlayer
        {
            get { return _unlockSeenByPlayer;}
            set
            {
                // The event fires only when the value actually changes.
                if (_unlockSeenByPlayer != value)
                {
                    _unlockSeenByPlayer = value;
                    EventTools.Fire(EnduranceSeenByPlayerChanged);
                }
            }
        }

        public BattleDeck EnduranceBattleDeck { get; private set; }

        public TimeSpan TimeRemaining
        {
            get
            {
                // Before a run starts, the full run length is reported, so ResetCost in that state
                // charges the whole baseline.
                return HasStarted ?  _endTime - DateTime.UtcNow : _properties.DurationInHours;
            }
        }

        public bool HasStarted { get; private set; }

        public List<CardPacks.CardPackType[]> CardPackRewards { get; private set; }

        public CardPacks.CardPack EvenPackReward { get; private set; }

        public CardPacks.CardPackType UnevenPackTypeReward { get; private set; }

        public int ResetCost
        {
            get
            {
                // Once every tier is done, CurrentTierIndex equals TierCount, so the cost of the
                // last tier is used instead.
                int tierIndex = this.Completed ? TierCount - 1 : CurrentTierIndex;
                int baselineCost = _properties.GetResetCostDiamonds(CurrentDifficulty, tierIndex);
                // Fraction of the run still left, e.g. 6 of 24 hours remaining gives 0.25, so a
                // baseline of 100 diamonds becomes a cost of 25, rounded up.
                float proportion = ((float)TimeRemaining.Ticks) / ((float)_properties.DurationInHours.Ticks);
                return Mathf.CeilToInt(baselineCost * proportion);
            }
        }

        public int CurrentDifficulty { get; private set; }

        public void Delete()
        {
        }

        /// <summary>
        /// HasStarted is cleared before RefreshDifficulty, because that method only updates the
        /// difficulty when no run is active; rewards are rebuilt afterwards so that they match the
        /// new difficulty.
        /// </summary>
        private void Reset()
        {
            HasStarted = false;
            RefreshDifficulty();

            CurrentTierIndex = 0;
            PreviousTierIndex = 0;
            _usedCards.Clear();
            InitializeRewards();
        }
        
        public Dictionary<string, object> Serialize()
        {
            var result = new Dictionary<string, object>();

            StorageHelpers.DictionaryField.Set(result, KeyCurrentTier, CurrentTierIndex);
            StorageHelpers.DictionaryField.Set(result, KeyPreviousTier, PreviousTierIndex);
            StorageHelpers.DictionaryField.Set(result, KeyEnduranceBattleDeck, StorageHelpers.SubList<string>.ToStorage(EnduranceBattleDeck.ToCardNames()));
            StorageHelpers.DictionaryField.Set(result, KeyUsedCards, StorageHelpers.SubList<string>.ToStorage(_usedCards));
            StorageHelpers.DictionaryField.Set(result, KeyUnlockedSeenByPlayer, UnlockedSeenByPlayer);
            // The end time is stored as DateTime.ToBinary and read back with DateTime.FromBinary.
            StorageHelpers.DictionaryField.Set(result, KeyEndTime, _endTime.ToBinary());
            StorageHelpers.DictionaryField.Set(result, KeyHasStarted, HasStarted);

            StorageHelpers.DictionaryField.Set(result, KeyCurrentDifficulty, CurrentDifficulty);
            // A missing reward is stored as null and comes back as an empty dictionary in
            // Deserialize, so EvenPackReward stays null.
            StorageHelpers.SubDictionary.Set(result, KeyEvenPackReward, EvenPackReward == null ? null : CardPacks.CardPack.Serialize(EvenPackReward));
            
            return result;
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            // Missing keys fall back to the given defaults: tier 0, an empty deck and used list,
            // not started, difficulty 0.
            CurrentTierIndex = StorageHelpers.DictionaryField.Get(storage, 0, KeyCurrentTier);
            PreviousTierIndex = StorageHelpers.DictionaryField.Get(storage, 0, KeyPreviousTier);
            this.EnduranceBattleDeck = new BattleDeck(StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, KeyEnduranceBattleDeck), RootController.Instance.Player.FoundCardCollection);
            _usedCards = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, KeyUsedCards);
            UnlockedSeenByPlayer = StorageHelpers.DictionaryField.Get(storage, false, KeyUnlockedSeenByPlayer);
            _endTime = DateTime.FromBinary(StorageHelpers.DictionaryField.Get(storage, DateTime.Now.ToBinary(), KeyEndTime));
            HasStarted = StorageHelpers.DictionaryField.Get(storage, false, KeyHasStarted);
            CurrentDifficulty = StorageHelpers.DictionaryField.Get(storage, 0, KeyCurrentDifficulty);

            var evenPackRewardStorage = StorageHelpers.SubDictionary.Get<object>(storage, new Dictionary<string, object>(), KeyEvenPackReward);
            if (evenPackRewardStorage.Count != 0)
            {
                this.EvenPackReward = CardPack.Deserialize(evenPackRewardStorage);
            }
        }

        /// <summary>
        /// Picks a random card from the deck that is currently marked as used and takes it off the
        /// used list, so it can play again; returns null when no deck card is used.
        /// </summary>
        public PlayerCard ReviveRandomCardFromDeck()
        {
            var available = this.EnduranceBattleDeck.FindAll(CardIsUsed);
            if (available.Count > 0)
            {
                PlayerCard picked = available.PickRandom();
                _usedCards.Remove(picked.Name);
                return picked;
            }
            
            UnityEngine.Debug.LogError("Revive was clicked, but there are no cards in the deck that can be revived.");
            return null;
        }

        /// <summary>
        /// Returns the tier index recorded before the last award and then syncs PreviousTierIndex
        /// to the current tier, so a second call returns the current index.
        /// </summary>
        public int HasGivenTierRewardsForTier()
        {
            int previousTier = PreviousTierIndex;
            PreviousTierIndex = CurrentTierIndex;
            return previousTier;
        }

        public bool IsIndexEvenTierNumber(int tierIndex)
        {
            // Index 1 is tier number 2 and counts as even; index 0 is tier number 1 and counts as
            // odd.
            return (tierIndex + 1) % 2 == 0;
        }

        /// <summary>
        /// Needs EvenPackReward to be set, since it keeps that pack's battleground data and uses
        /// its type as the lowest result allowed.
        /// </summary>
        public void RerollReward()
        {
            RootController.Instance.Player.SpendDiamonds(_properties.RerollCostDiamonds);
            // The pool used is the one of the tier that was just rewarded, with EndurancePlatinum
            // added as an extra option.
            var availableRewards = CardPackRewards[PreviousTierIndex].ToList();
            
            availableRewards.Add(CardPackType.EndurancePlatinum);

            int previousTypeInt = (int) EvenPackReward.Properties.PackType;
            
            int rewardTypeInt = (int) CardPack.GetWeightedRandomPackType(availableRewards);
            
            // The clamp means a reroll can never lower the pack type: if the old type is 2 and the
            // roll gives 1, the result is 2.
            rewardTypeInt = Mathf.Clamp(rewardTypeInt, previousTypeInt, (int) CardPackType.EndurancePlatinum);
            
            EvenPackReward = new CardPack((CardPackType) rewardTypeInt, EvenPackReward.AssociatedBattlegroundNumber, true,
                                          EvenPackReward.HighestUnlockedBattlegroundNumber, EvenPackReward.FoundIn);
        }

        /// <summary>
        /// With consume set to true the flag is read once and then cleared, so later calls return
        /// false until the difficulty rises again.
        /// </summary>
        public bool HasIncreasedDifficultyLevel(bool consume)
        {
            bool result = _hasIncreasedDifficultyLevel;
            if (consume)
            {
                _hasIncreasedDifficultyLevel = false;
            }
            return result;
        }

        public bool DeckIsValid()
        {
            // The deck needs at least Constants.BattleDeckSize cards, and none of them may be
            // marked as used.
            if (EnduranceBattleDeck.Count < Constants.BattleDeckSize)
            {
                return false;
            }

            int length = EnduranceBattleDeck.Count;
            for (int i = 0; i < length; i++)
            {
                if (CardIsUsed(EnduranceBattleDeck[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public void EndRun()
        {
            Reset();
            // A new run starts right away with a fresh end time, rather than waiting for the next
            // battle.
            TryStartRun();
        }

        public void CollectEvenPackReward()
        {
            if (EvenPackReward != null)
            {
                EvenPackReward.Apply();
                EvenPackReward = null;
            }
        }

        public void AwardRewardsForTier(int tierIndex)
        {
            // Awards for a tier below the current one are refused, so the same tier cannot pay out
            // twice.
            if (tierIndex < CurrentTierIndex)
            {
                UnityEngine.Debug.LogErrorFormat(
                    "Tried to award reward for tier number {0} while the current tier number is {1}!", 
                    tierIndex + 1, CurrentTierNumber);
                return;
            }

            AwardCardPack(tierIndex);
            // Awarding tier 0 sets PreviousTierIndex to 0 and CurrentTierIndex to 1, which fires
            // OnCurrentTierChanged.
            PreviousTierIndex = tierIndex;
            CurrentTierIndex = tierIndex + 1;

        }

        public bool CardIsUsed(PlayerCard card)
        {
            return _usedCards.Contains(card.Name);
        }

        public void SetCardUsed(string name)
        {
            // Duplicate names are ignored, so each card appears at most once in the used list.
            if (!_usedCards.Contains(name))
            {
                _usedCards.Add(name);
            }
        }

        public BattlePlayer StartBattle()
        {
            // The run timer starts with the first battle; if the run is already active, this call
            // changes nothing.
            TryStartRun();
            int botCount = _properties.GetBotCountFor(CurrentDifficulty, CurrentTierIndex);
            
            if (botCount == 0)
            {
                UnityEngine.Debug.LogErrorFormat("The bot count for tier {0} is 0. Returning default battle player.", CurrentTierIndex);
                // When no bots are set up for the tier, the player's own active deck and maximum
                // health are used as the opponent.
                return BattlePlayer.CreateFromDeck(RootController.Instance.Player.ActiveBattleDeck, RootController.Instance.Player.MaxHealth, false);
            }

            // Unity's integer Random.Range excludes the upper bound, so the index falls between 0
            // and botCount - 1.
            int botIndex = UnityEngine.Random.Range(0, botCount);

            int level = _properties.GetBotLevel(CurrentDifficulty, CurrentTierIndex, botIndex);
            var cardNames = new List<string>();
            var cardLevels = new List<int>();

            List<KeyValuePair<string, int>> deck = _properties.GetBotCards(CurrentDifficulty, CurrentTierIndex, botIndex); 
            // Each entry pairs a card name with its level; the two are split into parallel lists
            // that PlayerCard.GetCardListFrom matches by position.
            for (int i = 0, l = deck.Count; i < l; i++)
            {
                KeyValuePair<string, int> pair = deck[i];
                cardNames.Add(pair.Key);
                cardLevels.Add(pair.Value);
            }

            List<PlayerCard> cards = PlayerCard.GetCardListFrom(cardNames, cardLevels);
            
            PlayerProperties playerProperties = new PlayerProperties();
            // The bot's starting health is the player health at the bot's configured level.
            float initialHealth = playerProperties.GetPlayerHealthAtLevel(level);
            
            return BattlePlayer.CreateFromDeck(cards, initialHealth, false);
        }

        public BattlePlayer RestartBattle()
        {
            return StartBattle();
        }
        
        public void BattleWon()
        {
            // Once the last tier is won, further wins grant nothing and the tier index stays put.
            if (CurrentTierIndex < TierCount)
            {
                AwardRewardsForTier(CurrentTierIndex);
            }
        }

        private void RefreshDifficulty()
        {
            // A started run keeps the difficulty it began with until Reset clears HasStarted.
            if (!HasStarted)
            {
                int previousDifficulty = CurrentDifficulty;
                CurrentDifficulty =
                    EnduranceModeProperties.GetDifficultyForCollectionProgress(RootController.Instance.Player.FoundCardCollection.Count);

                // This assignment also clears the flag when the difficulty did not rise, so an
                // increase that was never consumed is lost on the next refresh.
                _hasIncreasedDifficultyLevel = CurrentDifficulty > previousDifficulty;
            }
        }

        private void TryStartRun()
        {
            if (HasStarted)
            {
                return;
            }

            HasStarted = true;
            _endTime = DateTime.UtcNow + _properties.DurationInHours;
        }

        private void InitializeRewards()
        {
            int tierCount = TierCount;
            // One pack-type pool per tier for the current difficulty, looked up by tier index.
            this.CardPackRewards = new List<CardPacks.CardPackType[]>(tierCount);

            for (int i = 0; i < tierCount; i++)
            {
                this.CardPackRewards.Add(_properties.GetPackRewardsForTier(CurrentDifficulty, i));
            }
        }

        private void AwardCardPack(int tierIndex)
        {
            var reward = GetRandomPackForTier(tierIndex);
            // Packs from even tier numbers are held in EvenPackReward so they can be rerolled
            // before being collected; packs from odd tier numbers are handed straight to the card
            // pack controller as a promise.
            if (IsIndexEvenTierNumber(tierIndex))
            {
                EvenPackReward = reward;
            }
            else
            {
                UnevenPackTypeReward = reward.Properties.PackType;
                RootController.Instance.CardPackController.AddCardPackPromise(UnevenPackTypeReward, -1, -1);
            }
        }

        private CardPack GetRandomPackForTier(int tierIndex)
        {
            CardPacks.CardPackType[] rewards = CardPackRewards[tierIndex];
            CardPackType type = CardPack.GetWeightedRandomPackType(rewards);
            // The battleground number found here is used both as the pack's associated
            // battleground and as its highest unlocked one.
            int bgNumber = CardPack.DetermineFromBattleground(type, 2);
            return new CardPack(type, bgNumber, true, bgNumber, CardFoundSource.Endurance);
        }
    }
}
