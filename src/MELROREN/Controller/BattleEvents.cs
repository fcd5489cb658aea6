/*
 * Event data recording which player's card died and the table slot index it occupied.
 */
using MELROREN.Model;

namespace MELROREN.Controller
{
	public class CardDiedEvent
	{
		public BattlePlayer Player;
		public BattleCard Card;
		public int TableIndex;

		public CardDiedEvent(BattlePlayer player, BattleCard card, int tableIndex)
		{
			Player = player;
			Card = card;
			TableIndex = tableIndex;
		}
	}
}
