using System.Collections.Generic;

namespace MELROREN.Model
{
	/// <summary>
	/// The cards a player takes into battle. It is saved as the names of its cards.
	/// </summary>
	public class BattleDeck : List<PlayerCard>
	{
		public BattleDeck()
		{
		}

		/// <summary>
		/// Takes the given cards in their order.
		/// </summary>
		public BattleDeck(List<PlayerCard> cards) : base(cards)
		{
		}

		/// <summary>The cards of the collection with the given names; a name not in the collection gives null.</summary>
		public BattleDeck(List<string> cardNames, List<PlayerCard> collection)
			: base(cardNames.ConvertAll(name => collection.Find(card => card.Name == name)))
		{
		}

		/// <summary>
		/// Null entries, from names not in the collection, are dropped, so only real card names are
		/// saved.
		/// </summary>
		public List<string> ToCardNames()
		{
			return FindAll(card => card != null).ConvertAll(card => card.Name);
		}
	}
}
