using MELROREN.Model;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// The data of a campaign battle: the two players and the checkpoint fought for.
	/// </summary>
	public class BattleSceneData : ISceneData
	{
		public BattleSceneData(BattlePlayer player, BattlePlayer opponent, CheckpointData checkpoint)
		{
			Player = player;
			Opponent = opponent;
			Checkpoint = checkpoint;
		}

		public BattlePlayer Player { get; private set; }
		public BattlePlayer Opponent { get; private set; }
		public CheckpointData Checkpoint { get; private set; }
	}
}
