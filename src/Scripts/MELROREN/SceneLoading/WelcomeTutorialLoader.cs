namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Loads a battle of the welcome tutorial.
	/// </summary>
	public class WelcomeTutorialLoader : Loader
	{
		public static void LoadScene(string sceneName, ISceneData sceneData)
		{
			Load(sceneName, sceneData);
		}
	}
}
