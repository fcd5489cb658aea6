namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Loads a scene within the game.
	/// </summary>
	public class RegularLoader : Loader
	{
		public static void LoadScene(string sceneName, ISceneData sceneData = null)
		{
			Load(sceneName, sceneData);
		}
	}
}
