/*
 * Where a player got a card; Undefined is zero, so it is the default.
 */
namespace MELROREN.Model
{

	public enum CardFoundSource {
		Undefined,
		Cheater,
		Tournament,
		Campaign,
		Shop,
		VideoCardPack,
		FreeCardPack,
		Endurance
	}
}
