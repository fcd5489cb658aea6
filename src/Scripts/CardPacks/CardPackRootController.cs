using MathCore;
using IXBERO.AlertSystem;
using System;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Track;
using MELROREN.Utilities;
using UnityEngine;
using StorageHelpers;

namespace MELROREN.CardPacks
{
	/// <summary>
	/// Holds all card pack promise timers and will send events the good people of the game when they can open them.
	/// Also handles opening and talking to the player about those pesky card packs.
	/// </summary>
	public class CardPackRootController : IDictionaryStored, IController
	{

		public delegate void CardPackAddedEventHandler( int slot, CardPackPromise promiseAdded );

		/// <summary>
		/// Raised when a new CardPackPromise is made by the CardPackController.
		/// 
		/// int is the slot that the card pack has been placed in
		/// </summary>
		public event CardPackAddedEventHandler CardPackAddedEvent;
		private void FireCardPackAddedEvent( int slot, CardPackPromise promiseAdded )
		{
			if( this.CardPackAddedEvent != null )
				this.CardPackAddedEvent( slot, promiseAdded );
		}



		public delegate void CardPackStartedUnlockingEventHandler( int slot, CardPackPromise promiseAdded );

		/// <summary>
		/// Raised when a CardPackPromise starts unlocking.
		/// 
		/// int is the slot of the card pack that started unlocking
		/// </summary>
		public event CardPackStartedUnlockingEventHandler CardPackStartedUnlockingEvent;
		private void FireCardPackStartedUnlockingEvent( int slot, CardPackPromise promiseAdded )
		{
			if( this.CardPackStartedUnlockingEvent != null )
				this.CardPackStartedUnlockingEvent( slot, promiseAdded );
		}



		public delegate void CardPackSpedUpEventHandler( int slot, CardPackPromise promiseSpedUp );

		/// <summary>
		/// Raised when a pack promise has been sped up
		/// </summary>
		public event CardPackSpedUpEventHandler CardPackSpedUpEvent;
		private void FireCardPackSpedUpEvent( int slot, CardPackPromise promiseSpedUp )
		{
			if( this.CardPackSpedUpEvent != null )
				this.CardPackSpedUpEvent( slot, promiseSpedUp );
		}



		public delegate void CardPackOpenedEventHandler( int slot, CardPack openedPack );

		/// <summary>
		/// Raised when a promise is fulfilled; revealing which pack the user has won.
		/// </summary>
		public event CardPackOpenedEventHandler CardPackOpenedEvent;
		private void FireCardPackOpenedEvent( int slot, CardPack openedPack)
		{
			if( this.CardPackOpenedEvent != null )
				this.CardPackOpenedEvent( slot, openedPack );
		}



		public delegate void CardPackBoughtEventHandler( CardPack boughtPack );

		/// <summary>
		/// Raised when a pack is bought with cash
		/// </summary>
		public event CardPackBoughtEventHandler CardPackBoughtEvent;
		private void FireCardPackBoughtEvent( CardPack boughtPack )
		{
			if( this.CardPackBoughtEvent != null )
				this.CardPackBoughtEvent( boughtPack );
		}



		public event Action VictoryPackAvailableChangedEvent;
		public event Action FreePackAvailableChangedEvent;

		/// <summary>
		/// The property objects must be built before Deserialize runs, because Deserialize reads
		/// _freeProperties.FreePackUnlockTime to build the default free pack timestamp.
		/// </summary>
		public CardPackRootController( Dictionary<string, object> storage )
		{
			_freeProperties    = new FreeCardPackProperties();
			_victoryProperties = new VictoriesCardPackProperties();

			Deserialize( storage );
		}

		/// <summary>
		/// Using &gt;= means a count above the slot limit still reads as full.
		/// </summary>
		public bool AllSlotsFull { get { return _promises.Count >= Constants.CardPackSlots; } }

		public bool AllSlotsEmpty { get { return _promises.Count == 0; } }

		/// <summary>
		/// Returns true if any of the 4 card pack slots is currently unlocking
		/// </summary>
		public bool IsUnlockingSomeSlot { get { return this.CurrentlyUnlockingSlot != null; } }

		/// <summary>
		/// Returns the promise currently unlocking; null if none are
		/// </summary>
		public CardPackPromise CurrentlyUnlockingSlot
		{
			// This is the first unlocking promise found. StartOpeningSlot keeps at most one
			// promise unlocking.
			get { return _promises.Find(p => p.IsUnlocking); }
		}
		
		public long BattleWinAwards { get; private set; }


		/// <summary>
		/// The amount of victories the player needs to get for a free pack
		/// </summary>
		public long BattleWinsForFreePack { get { return _victoryProperties.VictoriesCount; } }

		private readonly FreeCardPackProperties _freeProperties;

		private readonly VictoriesCardPackProperties _victoryProperties;

		public DateTime FreePackAvailableTimeStamp { get; private set; }
		private bool _freeAvailable;

		/// <summary>
		/// Compared against UtcNow, so the stored timestamps must be UTC.
		/// </summary>
		public bool FreePackAvailable { get { return DateTime.UtcNow >= this.FreePackAvailableTimeStamp; } }

		public DateTime UpspeedPackAvailableTimeStamp { get; private set; }

		public bool UpspeedPackAvailable { get { return DateTime.UtcNow >= this.UpspeedPackAvailableTimeStamp; } }

		public bool VictoriesPackAvailable { get { return this.BattleWinAwards >= this.BattleWinsForFreePack; } }

		private int _freePacksClaimed;
		public int FreePacksClaimed { get { return _freePacksClaimed; } }

		public void Delete()
		{
		}
		
		private const string CardPackPromisesKey = "CardPackPromises";
		private const string FreePackAvailableTimeStampKey = "FreePackAvailableTimeStamp";
		private const string UpspeedPackAvailableTimeStampKey = "UpspeedPackAvailableTimeStamp";
		private const string BattleWinAwardsKey = "BattleWinAwards";
		private const string FreePacksClaimedKey = "FreePacksClaimed";

		private Dictionary<string, object> _storage;
		private List<CardPackPromise> _promises;

		public void AddFreeVictoryPackProgress()
		{
			// The count is clamped at the target. For example, with VictoriesCount 5, a win at 5
			// leaves it at 5. ClaimFreeVictoryPack relies on this because it tests for equality.
			SetBattleWinAwards( System.Math.Min( this.BattleWinAwards + 1, this.BattleWinsForFreePack ) );
		}

		public void ClaimFreeVictoryPack()
		{
			// Equality works here only because AddFreeVictoryPackProgress never lets the count go
			// past the target.
			if( this.BattleWinAwards == this.BattleWinsForFreePack )
			{
				RootController.Instance.GameStats.VictoryCardPacksOpened++;
				Tracking.Instance.TrackEvent( EventIDs.CardpackOpenedVictories );
				this.OpenPackImmediately( CardPackType.Victories, CardFoundSource.FreeCardPack );
					
				// Resetting to 0 after opening makes the victory pack unavailable again, so
				// SetBattleWinAwards raises VictoryPackAvailableChangedEvent once.
				this.SetBattleWinAwards(0);
				_freePacksClaimed++;
			}
			else
			{
				AlertController.Instance.Show<GenericAlert>( alert => alert.LookLikeOkAlert(
					IXBERO.Localization.Localization.Key("defeat_to_win_card_packs"), null ), null );
			}
		}

		public void UpdateFreeTimedPackAvailability()
		{
			bool freeAvailable = this.FreePackAvailable;
			
			if (_freeAvailable != freeAvailable)
			{
				_freeAvailable = freeAvailable;
				this.FreePackAvailableChangedEvent.Fire();
			}
		}
		
		public bool ClaimFreeTimedPack()
		{
			if( DateTime.UtcNow < this.FreePackAvailableTimeStamp )
			{
				AlertController.Instance.Show<GenericAlert>( alert => 
				{
					TimeSpan timeLeft = this.FreePackAvailableTimeStamp - DateTime.UtcNow;
					// The remaining time is measured in UTC and then added to local now, so the
					// alert shows the moment in the player's local time.
					DateTime availableOn = DateTime.Now + timeLeft;
					alert.LookLikeOkAlert(
						IXBERO.Localization.Localization.Format(
						IXBERO.Localization.Localization.Key( "next_free_pack_at" ),
						IXBERO.Localization.Localization.ShortDateTime( availableOn )), null );
				}, null );
				return false;
			}
			
			RootController.Instance.GameStats.FreeCardPacksOpened++;
			// The next free pack is timed from the moment of claiming, not from the old timestamp,
			// so unclaimed waiting time never builds up.
			this.FreePackAvailableTimeStamp = DateTime.UtcNow + _freeProperties.FreePackUnlockTime;
			
			Tracking.Instance.TrackEvent( EventIDs.CardpackOpenedFree );
			
			this.OpenPackImmediately( CardPackType.Free, CardFoundSource.FreeCardPack );
			_freePacksClaimed++;
			return true;
		}

		public void ClaimUpspeedPack( CardPackType packType )
		{
			if( !this.UpspeedPackAvailable ) return;

			PackUpspeedProperties properties = new PackUpspeedProperties();
			// The interval is read from a new PackUpspeedProperties on each claim and given in
			// hours.
			this.UpspeedPackAvailableTimeStamp = DateTime.UtcNow + TimeSpan.FromHours(properties.IntervalHours);

			Tracking.Instance.TrackEvent( new EventBuilder( EventIDs.PackUpspeed ).FormatAction( packType ) );
		}

		/// <summary>
		/// Gets the CardPackPromise in the corresponding slot, which is zero index.
		/// Returns null if that slot is empty.
		/// </summary>
		public CardPackPromise GetPromise( int slotNumber )
		{
			// Returns null for an empty slot. StartOpeningSlot, SpeedUpPack and SpeedUpPackFree
			// use the result without a null check, so their callers must pass an occupied slot.
			return _promises.Find(p => p.OccupiedSlotIndex == slotNumber);
		}

		/// <summary>
		/// Returns a copy of the occupied slots, or null if all card pack slots are empty
		/// </summary>
		/// <returns></returns>
		public List<CardPackPromise> GetOccupiedSlots()
		{
			int count = _promises.Count;

			// Callers get null rather than an empty list. The list is new, but the promises in it
			// are the same objects the controller holds.
			if(count == 0) return null;
			
			return new List<CardPackPromise>(this._promises);
		}
		
		public void StartOpeningSlot( int slotNumber )
		{
			// Only one slot may unlock at a time, and CurrentlyUnlockingSlot depends on this.
			if( this.IsUnlockingSomeSlot )
			{
				Debug.LogErrorFormat( "Cannot start opening slot {0}, we're already unlocking a slot", slotNumber );
				return;
			}
			
			CardPackPromise promise = this.GetPromise( slotNumber );

			promise.StartUnlocking();
			this.FireCardPackStartedUnlockingEvent( slotNumber, promise );
		}
		
		/// <summary>
		/// Adds a card pack promise from the pool of card packs in the first available slot
		/// </summary>
		public bool AddCardPackPromise( CardPackType type, int fromBattleground = -1, int highestBattlegroundOverride = -1 )
		{
			// A value of -1 means use the highest unlocked territory. Each parameter falls back on
			// its own.
			if( fromBattleground == -1 )
				fromBattleground = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number;
			if( highestBattlegroundOverride == -1 )
				highestBattlegroundOverride = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number;

			// When all slots are full, nothing is created, tracked or fired.
			if(this.AllSlotsFull)
			{
				return false;
			}
			
			CardPackPromise pack = new CardPackPromise( type, fromBattleground, highestBattlegroundOverride );

			// The slot is chosen before the promise is added, so the new promise does not count as
			// occupying a slot.
			int slot = this.GetFirstAvailableSlot();
			pack.OccupiedSlotIndex = slot;
			_promises.Add( pack );

			Tracking.Instance.TrackEvent( EventIDs.CardpackSlot, CardPackProperties.BaseKeyFor( type ) );

			this.FireCardPackAddedEvent( slot, pack );

			return true;
		}

		public void OpenPack( int slotNumber )
		{
			this.OpenPack( this.GetPromise( slotNumber ) );
		}

		/// <summary>
		/// Tries to 'spend' diamonds to open the pack right away.
		/// 
		/// Will do the following things:
		/// 1. Spends the diamonds
		/// 2. Tracks the diamonds spent in the game stats
		/// 3. Fires the sped up event and tracks it in analytics
		/// 4. Opens the card pack promise
		/// </summary>
		/// <param name="slotNumber"></param>
		public bool SpeedUpPack( int slotNumber)
		{
			CardPackPromise promise = this.GetPromise(slotNumber);

			Player player = RootController.Instance.Player;
			int diamondsSpent = promise.UpSpeedCostDiamonds;

			// If the player has too few diamonds, nothing is spent or fired and false is returned.
			if (player.Diamonds >= diamondsSpent)
			{
				player.SpendDiamonds(diamondsSpent);

				RootController.Instance.GameStats.IncreaseDiamondsSpentOnCardPacksUpsped(promise.Type, diamondsSpent);
				RootController.Instance.GameStats.IncreaseCardPacksUpsped(promise.Type);
				this.FireCardPackSpedUpEvent(slotNumber, promise);
				
				var properties = promise.Properties;
				Tracking.Instance.TrackValueEvent( EventIDs.CardpackUpspeed, diamondsSpent, properties.BaseKey );
				// The sped-up event fires before OpenPack's opened event, so listeners always see
				// them in that order.
				this.OpenPack( promise );

				return true;
			}

			return false;
		}

		public void SpeedUpPackFree( int slotNumber )
		{
			CardPackPromise promise = this.GetPromise(slotNumber);

			if( !promise.CanUpspeed )
			{
				Debug.LogErrorFormat( "Should not be able to upspeed! IsUnlocking: {0}, UpspeedAvailable: {1}, UpspeedHours: {2}",
				                     promise.IsUnlocking, RootController.Instance.CardPackController.UpspeedPackAvailable, promise.Properties.UpspeedHours > 0.0f );
				return;
			}

			// This pushes the free upspeed timestamp forward before the pack is opened.
			this.ClaimUpspeedPack( promise.Type );

			RootController.Instance.GameStats.IncreaseCardPacksUpsped( promise.Type );
			this.FireCardPackSpedUpEvent( slotNumber, promise );
			this.OpenPack( promise );
		}

		/// <summary>
		/// Returns -1 when full. Callers check AllSlotsFull first.
		/// </summary>
		private int GetFirstAvailableSlot()
		{
			if( this.AllSlotsFull )
			{
				Debug.LogError("No available slots; shouldn't be calling GetFirstAvailableSlot");
				return -1;
			}

			List<int> availableSlots = new List<int>();

			for( int i = 0; i < Constants.CardPackSlots; i++ )
			{
				availableSlots.Add( i );
			}

			foreach( CardPackPromise promise in _promises )
			{
				availableSlots.Remove( promise.OccupiedSlotIndex );
			}

			// The candidate list is built in ascending order, so this is the lowest free index.
			// For example, with 4 slots and 0 and 2 occupied, it returns 1.
			return availableSlots[0];
		}

		#region Factory Methods

		/// <summary>
		/// Create a card pack from a certain type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="foundIn">The location in the game that the user found this pack.</param>
		/// <returns></returns>
		public static CardPack CreateCardPackFromType(CardPackType type, CardFoundSource foundIn)
		{
			if (CardPack.TutorialPacks.Contains(type))
			{
				return CreateTutorialCardPack(type);
			}

			if (type == CardPackType.Custom)
			{
				Debug.LogWarningFormat("Trying to create a pack of type {0}, but this has its own constructor. Returning empty pack of that type.", type);
				// Custom packs come back with an empty effect list here.
				return new CardPack(new List<CardPackEffect>(), foundIn);
			}

			return
				CreateCardPackFromAllBattlegroundsUpTill(type, CardPack.DetermineFromBattleground(type, 2),
					-1, foundIn);
		}

		/// <summary>
		/// Creates a CardPack from a single battlegrounds - only valid ones.
		/// </summary>
		/// <param name="type">The type of cardpack to generate (Bronze, Beast, Victories, etc)</param>
		/// <param name="battleground">The max battleground number that the cards inside can be from</param>
		/// <param name="highestUnlockedBattleground"></param>
		/// <param name="foundIn">The location in the game that the user found this pack.</param>
		/// <returns></returns>
		public static CardPack CreateCardPackFromSingleBattleground(CardPackType type, int battleground, int highestUnlockedBattleground, CardFoundSource foundIn)
		{
			return new CardPack( type, battleground, false, highestUnlockedBattleground, foundIn );
		}
		
		/// <summary>
		/// Creates a CardPack that can have multiple battlegrounds - only valid ones.
		/// </summary>
		/// <param name="type">The type of cardpack to generate (Bronze, Beast, Victories, etc)</param>
		/// <param name="battleground">The max battleground number that the cards inside can be from</param>
		/// <param name="highestUnlockedBattleground"></param>
		/// <param name="foundIn">The location in the game that the user found this pack.</param>
		/// <returns></returns>
		public static CardPack CreateCardPackFromAllBattlegroundsUpTill(CardPackType type, int battleground, int highestUnlockedBattleground, CardFoundSource foundIn)
		{
			return new CardPack( type, battleground, true, highestUnlockedBattleground, foundIn );
		}


		/// <summary>
		/// Creates a CardPack that contains 1 specified card, worked out on its own and also if its new or not.
		/// </summary>
		/// <param name="cardKey"></param>
		/// <param name="cardAmount"></param>
		/// <param name="foundIn">The location in the game that the user found this pack.</param>
		/// <returns></returns>
		public static CardPack CreateSingleCardCardPack(string cardKey, int cardAmount, int coins, CardFoundSource foundIn)
		{
			bool isNew = !RootController.Instance.Player.OwnsCard(cardKey);

			List<CardPackEffect> effects = new List<CardPackEffect>(new CardPackEffect[]{new CardEffect(cardKey, cardAmount, isNew)});

			// A coin effect is added only for a positive amount, so zero or negative coins give a
			// card-only pack.
			if (coins > 0)
			{
				effects.Add(new CoinEffect(coins));
			}

			return new CardPack(effects, foundIn);
		}

		/// <summary>
		/// Creates a tutscripted card pack.
		/// These cards are to awarded ONLY during the tutorial.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public static CardPack CreateTutorialCardPack( CardPackType type )
		{
			// Only tutorial pack types are accepted. Any other type throws.
			if (!CardPack.TutorialPacks.Contains(type)) throw new NotSupportedException("Illegal to call CreateTutorialCardPack with the non-tutorial card pack type '" + type + "'");
			

			return new CardPack(new MELROREN.Properties.TutorialCardPackProperties(type));
		}

		#endregion

		/// <summary>
		/// Opens a card pack bought in the shop.
		/// </summary>
		public void OpenBoughtCardPack( CardPackType type, int highestBattlegroundOverride = -1 )
		{
			// The override is used both as the top battleground and as the highest unlocked one,
			// and -1 is passed through as is.
			CardPack pack = CreateCardPackFromAllBattlegroundsUpTill(type, highestBattlegroundOverride, highestBattlegroundOverride, CardFoundSource.Shop);
			pack.Apply();
			
			this.FireCardPackBoughtEvent( pack );
		}

		public void OpenPackImmediately( CardPackType type, CardFoundSource foundIn )
		{
			this.OpenPackImmediately( CreateCardPackFromType( type, foundIn ) );
		}

		public void OpenPackImmediately( CardPack pack )
		{
			pack.Apply();
			// A slot of -1 marks a pack that never sat in a slot.
			this.FireCardPackOpenedEvent( - 1, pack );
		}

		#region Private Methods

		/// <summary>
		/// Removes the promise from its slot and opens the card pack made from it
		/// </summary>
		private void OpenPack( CardPackPromise packPromise)
		{
			RootController.Instance.GameStats.SlotCardPacksOpened++;
			// The promise leaves its slot before the pack is built, which frees the slot for later
			// AddCardPackPromise calls.
			_promises.Remove( packPromise );

			CardPack pack;

			if (CardPack.TutorialPacks.Contains(packPromise.Type))
			{
				pack = CreateTutorialCardPack(packPromise.Type);
			}
			else if( CardPack.WinnablePacks.Contains( packPromise.Type ) )
			{
				GameProperties properties = new GameProperties();

				// The GameProperties flag decides whether cards come from every battleground up to
				// FromBattleground or from that battleground alone.
				if (properties.IncludeAllUnlockedBattlegrounds)
				{
					pack = CreateCardPackFromAllBattlegroundsUpTill(packPromise.Type, packPromise.FromBattleground, packPromise.HighestBattlegroundNumber, CardFoundSource.Campaign);
				}
				else
				{
					pack = CreateCardPackFromSingleBattleground( packPromise.Type, packPromise.FromBattleground, packPromise.HighestBattlegroundNumber, CardFoundSource.Campaign );
				}
			}
			else
				throw new NotSupportedException("Cannot convert a CardPackPromise for type " + packPromise.Type);

			pack.Apply();

			// The slot index is still readable here because the promise object is kept after it is
			// removed from the list.
			this.FireCardPackOpenedEvent( packPromise.OccupiedSlotIndex, pack );
		}


		private void SetBattleWinAwards( long winAwards )
		{
			bool wasAvailable = this.VictoriesPackAvailable;

			this.BattleWinAwards = winAwards;

			// Fires only when availability flips, not on every change. With a target of 3: going
			// from 1 to 2 is silent, 2 to 3 fires, and 3 to 0 fires.
			if( wasAvailable != this.VictoriesPackAvailable)
				this.VictoryPackAvailableChangedEvent.Fire();
		}

		#endregion
		
		#region IDictionaryStored implementation
		
		public void Deserialize( Dictionary<string, object> storage )
		{
			_storage = storage;
			_promises = SubListDictionary<CardPackPromise>.FromStorage( storage, CardPackPromisesKey );

			this.BattleWinAwards = DictionaryField.Get(storage, 0L, BattleWinAwardsKey);

			// Free Packs
			var defaultTimestamp = DateTime.UtcNow + _freeProperties.FreePackUnlockTime;

			// With no stored value, the first free pack becomes available one full
			// FreePackUnlockTime after first load, not at once. Timestamps round-trip through
			// ToBinary/FromBinary, which keeps the DateTime kind so UTC comparisons still hold.
			this.FreePackAvailableTimeStamp = DateTime.FromBinary( DictionaryField.Get(storage, defaultTimestamp.ToBinary(), FreePackAvailableTimeStampKey) );
			// Seeded from the loaded state so that UpdateFreeTimedPackAvailability fires only on a
			// later change, not on its first call.
			_freeAvailable = this.FreePackAvailable;

			var upspeedTimestamp = DateTime.UtcNow; // This defaults to now because the user should be able to use the upspeed on the first run

			this.UpspeedPackAvailableTimeStamp = DateTime.FromBinary( DictionaryField.Get(storage, upspeedTimestamp.ToBinary(), UpspeedPackAvailableTimeStampKey) );

			_freePacksClaimed = DictionaryField.Get(storage, 0, FreePacksClaimedKey);
		}

		/// <summary>
		/// Writes back into the same dictionary handed to Deserialize and returns it, with
		/// timestamps stored as ToBinary longs.
		/// </summary>
		public Dictionary<string, object> Serialize()
		{
			DictionaryField.Set( _storage, CardPackPromisesKey, _promises.ToStorage() );

			DictionaryField.Set( _storage, BattleWinAwardsKey, this.BattleWinAwards );

			DictionaryField.Set( _storage, FreePackAvailableTimeStampKey, this.FreePackAvailableTimeStamp.ToBinary() );
			DictionaryField.Set( _storage, UpspeedPackAvailableTimeStampKey, this.UpspeedPackAvailableTimeStamp.ToBinary() );
			DictionaryField.Set( _storage, FreePacksClaimedKey, _freePacksClaimed );
			
			return _storage;
		}

		#endregion
	}
}
