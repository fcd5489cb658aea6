/*
 * Error kinds the GameSparks layer reports, with None listed first.
 */
namespace GameSparks
{
	public enum GSError
	{
		None,
		NoConnection,
		NotLoggedIn,
		UsernameTaken,
		InvalidUserOrPassword,
		NoLeaderboardEntry,
		InvalidFriendCode,
		Other
	}
}
