/*
 * Rewards a number of copies of one card. The card is either named explicitly or picked at random
 * from all cards of a given rarity. Apply hands the name, source and amount to the player. Name,
 * rarity and source round-trip through a string-keyed dictionary.
 */
using System.Collections.Generic;
using IXBERO.Core.Utilities;
using MELROREN.Controller;
using MELROREN.Properties;

namespace MELROREN.Model
{
	public class CardReward : Reward
	{
		public CardReward() { }
		public CardReward(CardProperties.CardRarity rarity, CardFoundSource foundIn, int amount = 1)
		{
			//RewardRarity rarity, select a random card of this rarity
			var validCards = CardProperties.AllCardProperties.FindAll(x => x.Rarity == rarity);
			// The pool holds every card whose rarity equals the requested one, and one of them is
			// chosen at random.
			var card = validCards.PickRandom();

			Name = card.BaseKey;
			Rarity = rarity;
			Amount = amount;
			FoundIn = foundIn;
		}
		public CardReward(string name, CardFoundSource foundIn, int amount = 1)
		{
			Name = name;
			// This must run after Name is assigned, because Card builds its properties from Name.
			Rarity = Card.Rarity;
			Amount = amount;
			FoundIn = foundIn;
		}
			
		#region Dictionary keys
		const string NameKey = "Name";
		const string RarityKey = "Rarity";
		const string FoundInKey = "FoundIn";
		#endregion

		public string Name { get; private set; }
		public CardFoundSource FoundIn { get; private set; }

		public override MELROREN.Model.RewardType RewardType
		{
			get { return global::MELROREN.Model.RewardType.Card; }
		}

		/// <summary>
		/// Each read constructs a fresh CardProperties from Name rather than returning a cached
		/// one.
		/// </summary>
		public CardProperties Card { get { return new CardProperties(Name); } }
		public CardProperties.CardRarity Rarity { get; private set; }

		public override void Apply()
		{
			// The whole Amount is passed in one call, so a reward of 3 adds three copies together.
			RootController.Instance.Player.AddCard(Name, FoundIn, Amount);
		}

		public override void Deserialize(System.Collections.Generic.Dictionary<string, object> storage)
		{
			base.Deserialize(storage);
			Name = StorageHelpers.DictionaryField.Get<string>(storage, string.Empty, NameKey);
			// A missing name becomes empty and a missing rarity becomes Common. Unlike FoundIn,
			// rarity is stored as the enum value itself.
			Rarity = StorageHelpers.DictionaryField.Get<CardProperties.CardRarity>(storage, CardProperties.CardRarity.Common, RarityKey);
			FoundIn = (CardFoundSource)StorageHelpers.DictionaryField.Get<int>(storage, 0, FoundInKey);
		}

		protected override void SerializeTo(System.Collections.Generic.Dictionary<string, object> storage)
		{
			base.SerializeTo(storage);
			StorageHelpers.DictionaryField.Set(storage, NameKey, Name);
			StorageHelpers.DictionaryField.Set(storage, RarityKey, Rarity);
			StorageHelpers.DictionaryField.Set(storage, FoundInKey, (int)FoundIn);
		}

		public override string ToString()
		{
			// Amount comes before the name, for example "Card (2x name)".
			return string.Format("Card ({1}x {0})", Name, Amount);
		}
	}
}
