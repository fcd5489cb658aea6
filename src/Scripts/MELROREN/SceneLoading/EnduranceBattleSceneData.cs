using MELROREN.Model;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// The data of an endurance battle: the player's endurance deck against the tier's bot.
	/// </summary>
	public class EnduranceBattleSceneData : ISceneData
	{
		public EnduranceBattleSceneData(BattlePlayer player, BattlePlayer opponent)
		{
			Player = player;
			Opponent = opponent;
		}

		public BattlePlayer Player { get; private set; }
		public BattlePlayer Opponent { get; private set; }
	}
}
