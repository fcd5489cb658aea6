using System.Linq;

namespace MELROREN.CardPacks
{
	/// <summary>
	/// Card pack types, note these numbers are persisted for some features
	/// be careful to only add to the end on renumber some how
	/// </summary>
	public enum CardPackType
	{
		Bronze = 1,
		Silver = 2,
		Gold = 3,
		Platinum = 4,
		Titanium = 5,
		Free = 6,//not a real one its when we give away cards from other mechanics
		Victories = 7, //another pseudo type
		Tutorial1 = 8,//also another pseudo type
		Tutorial2 = 9,//also another pseudo type
		Custom = 10,
		Feline = 11,
		EnduranceBronze = 12,
		EnduranceSilver = 13,
		EnduranceGold = 14,
		EndurancePlatinum = 15,
		CoinPack1 = 16,
		CoinPack2 = 17,
		CoinPack3 = 18,
		CoinPack4 = 19,
		CoinPack5 = 20,
		CoinPack6 = 21,
		CoinPack7 = 22,
		CoinPack8 = 23,
		CoinPack9 = 24,
		CoinPack10 = 25,
		CoinPack11 = 26,
		CoinPack12 = 27,
	}

}
