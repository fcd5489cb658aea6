using MELROREN.Model;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// The data of a tournament battle: the player and the match's opponent, and the league the player was in before.
	/// </summary>
	public class TournamentBattleSceneData : ISceneData
	{
		public TournamentBattleSceneData(OnlinePlayer player, OnlinePlayer opponent, int previousLeague)
		{
			Player = player;
			Opponent = opponent;
			PreviousLeague = previousLeague;
		}

		public OnlinePlayer Player { get; private set; }
		public OnlinePlayer Opponent { get; private set; }
		public int PreviousLeague { get; private set; }
	}
}
