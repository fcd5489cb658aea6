using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.UI;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Loads a tournament battle: gets the match from the server first and starts it against its opponent.
	/// </summary>
	public class TournamentLoader : Loader
	{
		public static void LoadScene(string sceneName, OnlinePlayer player, int previousLeague)
		{
			var tournamentController = RootController.Instance.GameSparksControllerGame.TournamentController;
			tournamentController.RetrieveMatch(RootController.Instance.Player, result =>
			{
				if (!result.Success)
				{
					AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(Localization.Key("pvp_server_unavailable")));
					return;
				}

				Load(sceneName, new TournamentBattleSceneData(player, tournamentController.StartMatch(), previousLeague));
			});
		}
	}
}
