using System;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;
using UnityEngine;
using StorageHelpers;

namespace MELROREN.CardPacks
{
	/// <summary>
	/// A "pre-payment" for a card pack.
	/// It is added to the root controller by the actual card packs (Bronze, VIP, etc)
	/// Stores the amount of time remaining until the user can open; 
	/// and which battleground offset the card pack will be made from.
	/// </summary>
	public class CardPackPromise : IDictionaryStored
	{
		private const string CardPackPromiseTypeKey = "CardPackPromiseType";
		private const string FromBattlegroundKey = "FromBattleground";
		private const string HighestBattlegroundKey = "HighestBattleground";
		private const string AvailableTimeStampKey = "AvailableTimeStamp";
		private const string OccupiedSlotKey = "OccupiedSlot";
		private const string IsUnlockingKey = "IsUnlocking";
		private const string SeenByPlayerKey = "SeenByPlayer";

		public CardPackPromise() { /* For deserializing */ }

		/// <summary>
		/// Constructor for a new CardPackPromise.
		/// The promise starts out locked and unseen by the player.
		/// </summary>
		/// <param name="type">The type of card pack to create when opening this</param>
		/// <param name="fromBattleground">The battleground the card pack will be made from</param>
		/// <param name="highestBattlegroundNumber">The highest battleground the player has unlocked</param>
		public CardPackPromise( CardPackType type, int fromBattleground, int highestBattlegroundNumber )
		{
			this.Type  = type;
			this.Properties = new CardPackProperties(this.Type);
			
			this.FromBattleground = fromBattleground;
			this.HighestBattlegroundNumber = highestBattlegroundNumber;

			this.IsUnlocking = false;
			this.SeenByPlayer = false;
		}

		public CardPackType Type { get; private set; }

		public int FromBattleground { get; private set; }
		
		public int HighestBattlegroundNumber { get; private set; }

		public DateTime AvailableTimeStamp { get; private set; }

		public TimeSpan TimeLeft
		{
			get
			{
				if (this.IsAvailable) return TimeSpan.Zero;
				
				if(!this.IsUnlocking)
				{
					Debug.LogError("Shouldn't be asking for TimeLeft, this cardpack slot is not currently unlocking!");
					return TimeSpan.Zero;
				}

				return (this.AvailableTimeStamp - DateTime.UtcNow);
			}
		}

		public int UpSpeedCostDiamonds
		{
			get
			{
				int maxCost = this.Properties.MaxUpspeedCostDiamonds;

				if(!this.IsUnlocking) return maxCost;

				double fractionOfOpeningTimeLeft = this.TimeLeft.TotalHours / this.Properties.OpeningTime.TotalHours;

				double computedCost = fractionOfOpeningTimeLeft * maxCost;

				int roundedCost = (int)Math.Ceiling(computedCost);

				return MathCore.Numbers.Clamp(roundedCost, 1, maxCost);
			}
		}

		public bool CanUpspeed
		{
			get
			{
				return 
					this.IsUnlocking &&
					RootController.Instance.CardPackController.UpspeedPackAvailable &&
					(this.AvailableTimeStamp - DateTime.UtcNow).TotalHours <= this.Properties.UpspeedHours;
			}
		}
		

		public int OccupiedSlotIndex { get; set; }

		public bool IsAvailable { get { return this.IsUnlocking && (this.AvailableTimeStamp < DateTime.UtcNow); } }

		public bool IsUnlocking { get; private set; }

		public CardPackProperties Properties { get; private set; }

		public bool SeenByPlayer { get; set; }

		public void StartUnlocking()
		{
			this.IsUnlocking = true;
			this.AvailableTimeStamp = DateTime.UtcNow + this.Properties.OpeningTime;
		}
		
		public void Deserialize( Dictionary<string, object> storage )
		{
			int type = DictionaryField.Get(storage, -1, CardPackPromiseTypeKey);

			if(type == -1)
			{
				Debug.LogError("[CardPackPromise] Problem loading CardPackPromise from storage.");
				// Failsafes
				this.Type = CardPackType.Bronze;
			}
			else
				this.Type = (CardPackType)type;

			this.Properties = new CardPackProperties(this.Type);

			this.FromBattleground = DictionaryField.Get(storage, 0, FromBattlegroundKey);
			this.HighestBattlegroundNumber = DictionaryField.Get(storage, -1, HighestBattlegroundKey);
			
			this.AvailableTimeStamp = DateTime.FromBinary( DictionaryField.Get(storage, DateTime.UtcNow.ToBinary(), AvailableTimeStampKey) );
			this.OccupiedSlotIndex = DictionaryField.Get(storage, 0, OccupiedSlotKey);
			this.IsUnlocking = DictionaryField.Get(storage, false, IsUnlockingKey);
			this.SeenByPlayer = DictionaryField.Get(storage, false, SeenByPlayerKey);
		}

		public Dictionary<string, object> Serialize()
		{
			Dictionary<string,object> storage = new Dictionary<string, object>();

			DictionaryField.Set(storage, CardPackPromiseTypeKey, (int)this.Type);
			DictionaryField.Set(storage, FromBattlegroundKey, this.FromBattleground);
			DictionaryField.Set(storage, HighestBattlegroundKey, this.HighestBattlegroundNumber);
			DictionaryField.Set(storage, AvailableTimeStampKey, this.AvailableTimeStamp.ToBinary());
			DictionaryField.Set(storage, OccupiedSlotKey, this.OccupiedSlotIndex);
			DictionaryField.Set(storage, IsUnlockingKey, this.IsUnlocking);
			DictionaryField.Set(storage, SeenByPlayerKey, this.SeenByPlayer);

			return storage;
		}
	}
}
