using MELROREN.Controller;
using MELROREN.Webservice;

namespace MELROREN
{
	/// <summary>
	/// Sends the player's game stats to the studio's web service.
	/// </summary>
	public static class PlayerDataServerCallHandler
	{
		public static void SendGameStats()
		{
			WebClient.Instance.SendPlayerData(RootController.Instance.GameStats.ToStringStringDictionary(), null);
		}
	}
}
