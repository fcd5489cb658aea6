/*
 * Abstract base for rewards that stores an amount and round-trips through string-keyed
 * dictionaries. Serialize writes the integer RewardType under TypeKey, and FromStorage reads that
 * key to choose the concrete subclass before calling its virtual Deserialize. Subclasses extend
 * both directions by overriding SerializeTo and Deserialize.
 */
using System;
using System.Collections.Generic;
using MELROREN.ExtensionMethods;

namespace MELROREN.Model
{
	/// <summary>
	/// Base class for rewards
	/// </summary>
	public abstract class Reward : StorageHelpers.IDictionaryStored
	{
		#region Dictionary keys
		const string AmountKey = "Amount";
		const string TypeKey = "Type";
		#endregion

		public abstract RewardType RewardType { get; }

		public int Amount { get; protected set; }

		public abstract void Apply();

		/// <summary>
		/// Scales in place, e.g. Amount 5 with multiplier 3 becomes 15; the plain multiplication is
		/// unchecked by default, so an overflow wraps.
		/// </summary>
		public void ApplyMultiplier(int multiplier)
		{
			Amount = Amount * multiplier;
		}

		public static Reward FromStorage(Dictionary<string, object> storage)
		{
			// A missing Type key reads as -1, which matches no case in InstanceOfReward.
			RewardType type = (RewardType)StorageHelpers.DictionaryField.Get<int>(storage, -1, TypeKey);
			Reward result = InstanceOfReward(type);
			result.Deserialize(storage);
			return result;
		}

		private static Reward InstanceOfReward(RewardType type)
		{
			switch (type) {
				case global::MELROREN.Model.RewardType.Coins:
					return new CoinReward();
				case global::MELROREN.Model.RewardType.Diamonds:
					return new DiamondReward();
				case global::MELROREN.Model.RewardType.CardPack:
					return new CardPackReward();
				case global::MELROREN.Model.RewardType.Card:
					return new CardReward();
				default:
					return null;
			}
		}

		public virtual void Deserialize(Dictionary<string, object> storage)
		{
			Amount = StorageHelpers.DictionaryField.Get<int>(storage, 0, AmountKey);
		}

		/// <summary>
		/// Subclasses override this to add their own fields and should call base to keep Amount.
		/// </summary>
		protected virtual void SerializeTo(Dictionary<string, object> storage)
		{
			StorageHelpers.DictionaryField.Set(storage, AmountKey, Amount);
		}

		public Dictionary<string, object> Serialize()
		{
			var storage = new Dictionary<string, object>();
			// The type code must be written so FromStorage can pick the subclass on reload.
			StorageHelpers.DictionaryField.Set(storage, TypeKey, (int)RewardType);
			StorageHelpers.DictionaryField.Set(storage, AmountKey, Amount);
			SerializeTo(storage);
			return storage;
		}

		public static List<object> SerializeRewardsList(List<Reward> rewards)
		{
			if (rewards == null) {
				return null;
			}
			return StorageHelpers.SubList<Dictionary<string, object>>.ToStorage(rewards.Map(x => x.Serialize()));
		}

		public static List<Reward> DeserializeRewardsList(Dictionary<string, object> storage, string key)
		{
			// Reads the list stored under key, or a new one if it is absent, and rebuilds each
			// entry through FromStorage.
			return StorageHelpers.SubList<Dictionary<string, object>>.FromStorage(StorageHelpers.SubList<object>.DeserializeOrCreateList(storage, key)).Map(FromStorage);
		}
	}
}
