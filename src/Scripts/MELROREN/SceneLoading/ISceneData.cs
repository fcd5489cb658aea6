namespace MELROREN.SceneLoading
{
	/// <summary>
	/// What a scene is loaded with: a loader keeps it for the loaded scene to read (<see cref="Loader.CurrentSceneData"/>).
	/// </summary>
	public interface ISceneData
	{
	}
}
