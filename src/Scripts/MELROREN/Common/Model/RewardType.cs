namespace MELROREN.Model
{
	/// <summary>
	/// Material types available for rewards.
	/// </summary>
    public enum RewardType
	{
		Coins = 0,			/*!< Indicate coins. */
		Diamonds = 1,			/*!< Indicate diamonds. */
		CardPack = 2,		/*!< Indicate a card pack. */
		Card = 3,		/*!< Indicate a card. */
		None = 4			/*!< Indicate an undefined reward. */
	}
}
