namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Loads the first scene of the game behind the studio's splash.
	/// </summary>
	public class CalrofenSplashLoader : Loader
	{
		public static void LoadScene(string sceneName, ISceneData sceneData)
		{
			Load(sceneName, sceneData);
		}
	}
}
