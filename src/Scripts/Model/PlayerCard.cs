/*
 * Models a card a player owns: its name, its level and the progress it has gathered toward the
 * next level. Combat stats are read from the card's CardProperties at the current level.
 * AddProgress adds progress and LevelUp spends it. ForceLevelUp and SetLevel change the level
 * without spending anything. Each change raises progress or level events for listeners. State
 * round-trips through a dictionary that is kept and written back into on save. Static helpers
 * build starting and AI decks by trying ordered selector functions over all card properties until
 * one yields a random match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MELROREN.Controller;
using MELROREN.Audio;
using MELROREN.Properties;
using MELROREN.ExtensionMethods;
using MELROREN.Track;
using IXBERO.Core.Utilities;

namespace MELROREN.Model
{
	public class PlayerCard : StorageHelpers.IDictionaryStored, ICard
	{
		public delegate void ProgressChangedEventHandler();
		public event ProgressChangedEventHandler ProgressChangedEvent;
		void FireProgressChangedEvent()
		{
			// Invoking an event with no subscribers would throw, so the null check comes first.
			if (ProgressChangedEvent != null) {
				ProgressChangedEvent();
			}
		}

		public delegate void LevelChangedEventHandler(PlayerCard card, int from, int to);
		public event LevelChangedEventHandler LevelChangedEvent;
		void FireLevelChangedEvent(int from, int to)
		{
			if (LevelChangedEvent != null) {
				LevelChangedEvent(this, from, to);
			}
		}

		#region Dictionary keys
		const string NameKey = "Name";
		const string LevelKey = "Level";
		const string ProgressKey = "Progress";
		#endregion

		/// <summary>
		/// Any call from code produces a compiler warning. This constructor leaves _storage, Name
		/// and Properties unset until Deserialize fills them.
		/// </summary>
		[Obsolete("May never be called by game code, only by Storage")]
		public PlayerCard()
		{
		}

		public PlayerCard(string name) : this(new CardProperties(name))
		{
		}

		public PlayerCard(CardProperties properties)
		{
			// A new card starts with an empty backing dictionary at level 1 with no progress.
			_storage = new Dictionary<string, object>();
			Properties = properties;
			Name = properties.BaseKey;
			Level = 1;
			Progress = 0;
		}

		/// <summary>
		/// This is the dictionary given to Deserialize, or a fresh one. Serialize writes into it,
		/// so keys it does not manage survive a save.
		/// </summary>
		Dictionary<string, object> _storage;

		public string Name { get; private set; }
		public int Level { get; private set; }
		public long Progress { get; private set; }

		public int RequiredProgressForNextLevel {
			get {
				if (ReachedMaxLevel) {
					// -1 means no further level exists. CanLevelUp checks ReachedMaxLevel first,
					// so it never compares against this value.
					return -1;
				}
				return Properties.GetCardsNeededForLevel(Level + 1);
			}
		}

		public CardProperties Properties { get; private set; }

		public CardProperties.CardRarity Rarity
		{
			get { return Properties.Rarity; }
		}

		public int Attack
		{
			get { return Properties.GetAttackAtLevel(Level); }
		}
		public int Health
		{
			get { return Properties.GetHealthAtLevel(Level); }
		}
		public float AttackDurationInSeconds
		{
			get { return Properties.AttackDurationInSeconds; }
		}
		public float AttackCooldownDurationInSeconds
		{
			get { return Properties.AttackSpeedInSeconds; }
		}
		public float DeploymentDurationInSeconds
		{
			get { return Properties.GetDeployTimeAtLevel(Level); }
		}
		public int EnergyCost
		{
			get { return Properties.EnergyCost; }
		}
		public List<CardProperties.Trait> Traits
		{
			get { return Properties.GetTraitsAtLevel(Level); }
		}
		public IList<CardProperties.Direction> AttackDirections
		{
			get { return Properties.GetAttackDirectionsAtLevel(Level); }
		}
		public IList<CardProperties.Direction> HealDirections
		{
			get { return Properties.GetHealDirectionsAtLevel(Level); }
		}

		public string FrontImage { get; private set; }
		public string BackImage { get; set; }

		public void Deserialize(Dictionary<string, object> storage)
		{
			// The dictionary is kept so that a later Serialize updates this same instance.
			_storage = storage;

			Name = StorageHelpers.DictionaryField.Get<string>(storage, string.Empty, NameKey);
			if (string.IsNullOrEmpty(Name))
			{
				Debug.LogError("Deserializing card with no name!");
			}
			// A missing level defaults to 1 and missing progress defaults to 0. Properties are
			// then rebuilt from the loaded name.
			Level = StorageHelpers.DictionaryField.Get<int>(storage, 1, LevelKey);
			Progress = StorageHelpers.DictionaryField.Get<long>(storage, 0, ProgressKey);

			Properties = new CardProperties(Name);
		}

		public Dictionary<string, object> Serialize()
		{
			StorageHelpers.DictionaryField.Set(_storage, NameKey, Name);
			StorageHelpers.DictionaryField.Set(_storage, LevelKey, Level);
			StorageHelpers.DictionaryField.Set(_storage, ProgressKey, Progress);

			return _storage;
		}

		public static List<CardProperties> GetRandomPlayerDeck()
		{
			var deck = new List<CardProperties>();
			// The closures capture deck, so each duplicate check sees the cards added on earlier
			// passes. Selectors are tried in order: new-player territory cards first, then
			// Commons, then any unused card. The last selector accepts any card, and it logs an
			// error for every card it evaluates.
			var cardSelectors = new Func<CardProperties, bool>[]
			{
				card => card.UnlockTerritory == Constants.NewPlayerCardUnlockTerritory && !deck.Contains(existingCard => existingCard.BaseKey == card.BaseKey),
				card => card.Rarity == CardProperties.CardRarity.Common && !deck.Contains(existingCard => existingCard.BaseKey == card.BaseKey),
				card => !deck.Contains(existingCard => existingCard.BaseKey == card.BaseKey),
				card => {
					Debug.LogError("Starting deck shouldn't have to resort to picking any card");
					return true;
				},
			};
			for (var i = 0; i < Constants.NewPlayerCardCount; i++)
			{
				var newCard = GetFirstMatchingRandomCard(cardSelectors);
				if (newCard == null) {
					Debug.LogError("Unable to assemble starting deck; no cards match the card selectors");
				} else {
					deck.Add(newCard);
				}
			}
			return deck;
		}

		public static List<PlayerCard> GetCardListFrom(List<string> cardNames, List<int> cardLevels)
		{
			var cards = new List<PlayerCard>();
			// The two lists are parallel by index. cardLevels needs at least as many entries as
			// cardNames, or the indexer throws.
			for (int i = 0; i < cardNames.Count; i++)
			{
				string cardName = cardNames[i];
				var card = new PlayerCard(cardName);
				card.SetLevel(cardLevels[i]);
				cards.Add(card);
			}
			return cards;
		}

		public static List<PlayerCard> GetRandomAIDeck(int territoryIndex, int levelUpAmount)
		{
			var deck = new List<CardProperties>();

			//	1 card is from next territory
			var nextTerritorySelector = new Func<CardProperties, bool>[]
			{
				card => card.UnlockTerritory == territoryIndex + 1,
			};
			// The deck is empty at this point, so no duplicate check is needed for the
			// next-territory card.
			var cardsFromNextTerritory = GetFirstMatchingRandomCard(nextTerritorySelector);
			if (cardsFromNextTerritory != null) {
				deck.Add(cardsFromNextTerritory);
			}

			var restOfDeckSelector = new Func<CardProperties, bool>[]
			{
				card => card.UnlockTerritory <= territoryIndex + 1 && !deck.Contains(existingCard => existingCard.BaseKey == card.BaseKey),
				card => !deck.Contains(existingCard => existingCard.BaseKey == card.BaseKey),
				card => true,
			};

			const int CardCount = 8;
			// Starts at the current deck size, so the deck is filled up to 8 whether or not a
			// next-territory card was found.
			for (var i = deck.Count; i < CardCount; i++)
			{
				var newCard = GetFirstMatchingRandomCard( restOfDeckSelector );
				if (newCard == null) {
					Debug.LogError("Cannot find enough cards suitable for the enemy");
				} else {
					deck.Add(newCard);
				}
			}

			var playerCards = deck.ConvertAll( props => new PlayerCard(props) );
			// Extra levels are spread across the deck in turns rather than all going to one card.
			PlayerCard.LevelupCards(playerCards, levelUpAmount);
			return playerCards;
		}

		public static PlayerCard CreateRandomCard()
		{
			var allCardNames = CardProperties.AllCardNames;
			var randomCardName = allCardNames.PickRandom();
			var playerCard = new PlayerCard(randomCardName);
			return playerCard;
		}
		/// <summary>
		/// The first selector that matches any card wins, and later selectors are never evaluated.
		/// It returns null only when no selector matches anything.
		/// </summary>
		public static CardProperties GetFirstMatchingRandomCard( Func<CardProperties, bool>[] cardSelectors )
		{
			foreach (var cardSelector in cardSelectors) {
				var card = CreateRandomCard(cardSelector);
				if (card != null) {
					return card;
				}
			}
			return null;
		}
		public static CardProperties CreateRandomCard( Func<CardProperties, bool> validationFunction )
		{
			// Every card is tested against the function, then one is drawn at random from the
			// matches. It returns null when there are none.
			var valid = new List<CardProperties>();
			foreach (var props in CardProperties.AllCardProperties) {
				if (validationFunction(props)) {
					valid.Add(props);
				}
			}
			if (valid.Count == 0) {
				return null;
			}
			var result = valid.PickRandom();
			return result;
		}

		public bool HasTrait(CardProperties.Trait trait)
		{
			return Properties.HasTraitAtLevel(trait, Level);
		}

		public bool CanLevelUp()
		{
			// The max-level check short-circuits, so the -1 sentinel from
			// RequiredProgressForNextLevel is never used here.
			return (!ReachedMaxLevel && Progress >= RequiredProgressForNextLevel);
		}

		/// <summary>
		/// Simulates spending progress level by level without changing the card. For example, with
		/// progress 10 at level 1, cost 4 for level 2 and cost 5 for level 3: 10 becomes 6 at level
		/// 2, then 1 at level 3, and the walk stops once the next cost exceeds 1 or max level is
		/// reached.
		/// </summary>
		public long CanLevelUpTo()
		{
			long amountLeft = Progress;
			int currentLevel = Level;
			int maxLevel = MaxLevel;
			int cardCountNeeded = currentLevel < MaxLevel ? Properties.GetCardsNeededForLevel(currentLevel + 1) : 0;
			// At max level the cost is set to 0, but the level bound ends the loop first.
			while (currentLevel < maxLevel && amountLeft >= cardCountNeeded) {
				amountLeft -= cardCountNeeded;
				currentLevel++;
				cardCountNeeded = currentLevel < MaxLevel ? Properties.GetCardsNeededForLevel(currentLevel + 1) : 0;
			}
			return currentLevel;
		}

		public bool ReachedMaxLevel
		{
			get { return Level >= MaxLevel; }
		}

		public void LevelUp()
		{
			if (ReachedMaxLevel) {
				Debug.LogWarningFormat("Trying to level up a {0} that is already at the maximum level. Current level: {1}, max level: {2}", Name, Level, MaxLevel);
				return;
			}

			var requiredProgressForNextLevel = RequiredProgressForNextLevel;
			// On success the progress is spent, the level rises, and tracking and audio run. The
			// progress event then fires before the level event.
			if (Progress >= requiredProgressForNextLevel) {
				Progress -= requiredProgressForNextLevel - 1;
				Level++;
				Tracking.Instance.TrackEvent(EventIDs.CardLevelup, Name, Level);
				AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardUpgraded, 0f);
				FireProgressChangedEvent();
				FireLevelChangedEvent(Level - 1, Level);
			} else {
				Debug.LogErrorFormat("Cannot level up {0}, not enough progress: {1} / {2}", Name, Progress, requiredProgressForNextLevel);
			}
		}

		public void AddProgress(long deltaProgress)
		{
			Progress += deltaProgress;
			FireProgressChangedEvent();
		}

		public void ForceLevelUp()
		{
			if (ReachedMaxLevel) {
				Debug.LogWarningFormat("Trying to force level up a {0} that is already at the maximum level. Current level: {1}, max level: {2}", Name, Level, MaxLevel);
				return;
			}

			// Spends no progress and skips tracking and audio. Only the level event fires.
			Level++;
			FireLevelChangedEvent(Level - 1, Level);
		}

		public void SetLevel(int level)
		{
			var previousLevel = Level;
			// The level is taken as given, without clamping to MaxLevel. The event fires even when
			// the value is unchanged.
			Level = level;
			FireLevelChangedEvent(previousLevel, Level);
		}

		public static void LevelupCards(List<PlayerCard> cards, int levelUpAmount)
		{
			int levelUps = 0;
			// Each pass levels every card still below max once, until the total is reached. For
			// example, 3 cards and 5 levels gives all three on the first pass and the first two on
			// the second. It stops early once every card is at max, and does nothing when the
			// amount is 0 or less.
			while (levelUps < levelUpAmount) {
				var cardsNotAtMaxLevel = cards.Where( card => card.Level < card.MaxLevel );
				if ( cardsNotAtMaxLevel.Count == 0 ) {
					break;
				}
				foreach (var card in cardsNotAtMaxLevel) {
					card.ForceLevelUp();
					levelUps++;
					if (levelUps == levelUpAmount) {
						break;
					}
				}
			}
		}

		public float DamagePerSecond
		{
			get { 
				int attack = Attack;	//	temp variable, be careful for side effects inside attack getter
				// An int divided by a float gives float division. For example, attack 10 with a
				// 2-second cooldown gives 5.
				return attack / AttackCooldownDurationInSeconds; 
			}
		}

		public int MaxLevel
		{
			get { return Properties.MaxLevel; }
		}

		public int UpgradeCostCoins
		{
			get { 
				if (ReachedMaxLevel) {
					// -1 means no upgrade exists past the maximum level.
					return -1;
				}
				return Properties.GetCoinsNeededForLevel(Level + 1); 
			}
		}
		public override string ToString()
		{
			return string.Format("{0}:{1}", Name, Level);
		}
	}
}
