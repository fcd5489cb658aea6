namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Why the app is locked.
	/// </summary>
	public enum LockReason
	{
		BetaEnded = 0,
		NewVersionAvailable = 1
	}
}
