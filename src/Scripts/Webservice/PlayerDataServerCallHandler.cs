using MELROREN.Controller;

namespace MELROREN
{
	/// <summary>
	/// Sends the player's game stats to the studio's web service, which answers with the user props and the opponents.
	/// </summary>
	public static class PlayerDataServerCallHandler
	{
		public static void SendGameStats()
		{
			RootController.Instance.MultiplayerOpponentsController.RetrievePlayersFromServer();
		}
	}
}
