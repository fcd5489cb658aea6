/*
 * Converts the Game lifecycle's player data from one battle deck to three deck slots. The old
 * deck's cards are merged with the found-but-unchosen cards into one found collection, each slot
 * receives the old deck's card names, and the first slot becomes active.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Model;

namespace MELROREN.Migration
{
    public class GameMigratorToVersion_2 : IMigrator
    {
		private const string PlayerDataKey = "PlayerData";
		private const string FoundUnchosenCollectionKey = "FoundUnchosenCollection";
		private const string BattleDeckKey = "BattleDeck";
		private const string FoundCollectionKey = "FoundCollection";
		private const string BattleDeckAKey = "BattleDeckA";
		private const string BattleDeckBKey = "BattleDeckB";
		private const string BattleDeckCKey = "BattleDeckC";
		private const string ActiveDeckIndexKey = "ActiveDeckIndex";

		private const string reason = "We moved from using one deck to multiple. The old deck is copied to the new deck slots. Also, we need to change the way decks are saved and combine old deck and old found cards into a single list.";

		public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle) {
			if(lifecycle != StorageLifecycle.Game)  { //We need the PlayerData only in the game lifecycle.
				return;
			}

			var playerData = StorageHelpers.SubDictionary.GetOrCreate(storage, PlayerDataKey);

			// Both lists are read before any key is removed, because the removals below delete
			// their only source.
			var foundUnchosenCards = StorageHelpers.SubListDictionary<PlayerCard>.FromStorage(playerData, FoundUnchosenCollectionKey);
			var battleDeckCards = StorageHelpers.SubListDictionary<PlayerCard>.FromStorage(playerData, BattleDeckKey);

			// Order is unchosen cards first, then deck cards; example: unchosen [X, Y] and deck
			// [Z] give a found collection [X, Y, Z] and each slot ["Z"].
			List<PlayerCard> combined = new List<PlayerCard> (foundUnchosenCards);
			combined.AddRange (battleDeckCards);
			StorageHelpers.DictionaryField.Set<List<object>> (playerData, FoundCollectionKey, StorageHelpers.SubListDictionary<PlayerCard>.ToStorage (combined));

			// The new deck slots store card names rather than whole card records.
			List<string> cardNames = DeckToCardNames (battleDeckCards);
			StorageHelpers.DictionaryField.Set<List<object>> (playerData, BattleDeckAKey, StorageHelpers.SubList<string>.ToStorage (cardNames));
			StorageHelpers.DictionaryField.Set<List<object>> (playerData, BattleDeckBKey, StorageHelpers.SubList<string>.ToStorage (cardNames));
			StorageHelpers.DictionaryField.Set<List<object>> (playerData, BattleDeckCKey, StorageHelpers.SubList<string>.ToStorage (cardNames));

			playerData.Remove (FoundUnchosenCollectionKey);
			playerData.Remove (BattleDeckKey);
			// Index 0 selects slot A, which now matches the old deck.
			StorageHelpers.DictionaryField.Set<int> (playerData, ActiveDeckIndexKey, 0);

			// Writes the player data back under its key so the storage holds the updated section.
			StorageHelpers.DictionaryField.Set<Dictionary<string, object>> (storage, PlayerDataKey, playerData);
        }

        public IEnumerable<StorageLifecycle> ForLifecycles {
			get {
				yield return StorageLifecycle.Game;
			}
		}

        public string ReasonForMigration() {
			return reason;
		}

        public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles) {
			
        }

		/// <summary>
		/// Maps each card to its Name, keeping deck order and any duplicates.
		/// </summary>
		private List<string> DeckToCardNames(List<PlayerCard> deck) {
			return deck.ConvertAll (new System.Converter<PlayerCard, string> (card => card.Name));
		}

    }
}
