/*
 * A card-pack reward that grants a named card in a given count. Apply adds that card to a resource
 * batch. Its storage extends the base dictionary of type and amount with the card name and the
 * new-card flag.
 */
using StorageHelpers;
using System.Collections.Generic;
using MELROREN.Model;

namespace MELROREN.CardPacks
{

	public class CardEffect : CardPackEffect
	{
		public CardEffect() { }

		public CardEffect( string name, int amount, bool isNew )
		{
			this.Amount = amount;

			this.Name = name;

			this.IsNew = isNew;
		}

		public override EffectTypes Type { get { return EffectTypes.Card; } }

		private const string NameKey = "Name";
		public string Name { get; private set; }

		private const string IsNewKey = "IsNew";
		public bool IsNew { get; private set; }

		public override void Apply( Player.ResourceBatch batch )
		{
			batch.AddCard( this.Name, this.Amount );
		}

		/// <summary>
		/// The base call restores Amount first. A missing name falls back to an empty string, and a
		/// missing flag falls back to false.
		/// </summary>
		public override void Deserialize( Dictionary<string, object> storage )
		{
			base.Deserialize( storage );

			this.Name    = DictionaryField.Get(storage, string.Empty,  NameKey);
			this.IsNew   = DictionaryField.Get(storage, false, IsNewKey);

		}

		/// <summary>
		/// Builds on the base dictionary so the type and amount keys sit beside the name and
		/// new-flag keys.
		/// </summary>
		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> storage = base.Serialize();

			DictionaryField.Set(storage, NameKey, this.Name);
			DictionaryField.Set(storage, IsNewKey, this.IsNew);
			
			return storage;
		}
	}
}
