/*
 * The base type for card-pack rewards that change a player's resource batch. Each subclass fixes
 * its own effect type and Apply. The base writes the type and amount to a dictionary and rebuilds
 * the matching subclass from one.
 */
using StorageHelpers;
using System.Collections.Generic;
using MELROREN.Model;

namespace MELROREN.CardPacks
{
	public abstract class CardPackEffect : IDictionaryStored
	{
		public abstract EffectTypes Type { get; }
		
		public abstract void Apply( Player.ResourceBatch batch );

		protected CardPackEffect() { /* So deserialization can happen */ }

		#region Restoration

		/// <summary>
		/// Reads the stored type, creates an empty instance of the matching subclass through its
		/// parameterless constructor, then lets that instance read its own fields.
		/// </summary>
		public static CardPackEffect FromStorage( Dictionary<string, object> storage )
		{
			EffectTypes type = (EffectTypes) DictionaryField.Get(storage, -1, TypeKey);

			CardPackEffect reward = InstanceOfReward(type);

			reward.Deserialize( storage );

			return reward;
		}

		/// <summary>
		/// Any type other than coins, diamonds or card gives null.
		/// </summary>
		private static CardPackEffect InstanceOfReward( EffectTypes type )
		{
			switch( type )
			{
				case EffectTypes.Coins:
					return new CoinEffect();
				case EffectTypes.Diamonds:
					return new DiamondEffect();
				case EffectTypes.Card:
					return new CardEffect();
			}
			return null;
		}
		
		#endregion

		#region IDictionaryStored implementation

		private const string TypeKey = "Type";
		private const string AmountKey = "Amount";

		public int Amount { get; protected set; }

		public virtual Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> storage = new Dictionary<string, object>();

			// The type is stored as an integer so FromStorage can pick the same subclass again.
			DictionaryField.Set( storage, TypeKey, (int) this.Type);
			DictionaryField.Set( storage, AmountKey, this.Amount);

			return storage;
		}

		public virtual void Deserialize( Dictionary<string, object> storage )
		{
			this.Amount = DictionaryField.Get( storage, 0, AmountKey );
		}

		#endregion
	}
}
