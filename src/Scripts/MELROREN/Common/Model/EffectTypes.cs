/*
 * Effect kinds with fixed numbers: Coins 0, Diamonds 1, Card 2.
 */
namespace MELROREN.CardPacks
{
	public enum EffectTypes
	{
		Coins = 0,	 
		Diamonds = 1, 
		Card = 2
	}


}
