namespace MELROREN.SceneLoading
{
	/// <summary>
	/// The data of the LockedGameView scene: why the game is locked.
	/// </summary>
	public class LockedGameSceneData : ISceneData
	{
		private LockedGameSceneData(LockReason reason)
		{
			Reason = reason;
		}

		public LockReason Reason { get; private set; }

		public static LockedGameSceneData BetaEnded()
		{
			return new LockedGameSceneData(LockReason.BetaEnded);
		}

		public static LockedGameSceneData UpdateRequired()
		{
			return new LockedGameSceneData(LockReason.NewVersionAvailable);
		}
	}
}
