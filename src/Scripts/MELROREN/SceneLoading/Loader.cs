using System;
using MELROREN.Utilities;
using UnityEngine.SceneManagement;

namespace MELROREN.SceneLoading
{
	/// <summary>
	/// Loads a scene through the SceneManager and keeps its scene data, which the loaded scene reads.
	/// </summary>
	public abstract class Loader
	{
		/// <summary>Fired with the name of the scene that is about to be unloaded.</summary>
		public static event Action<string> UnloadingSceneEvent;

		/// <summary>The data the current scene was loaded with (null if none).</summary>
		public static ISceneData CurrentSceneData { get; private set; }

		protected static void Load(string sceneName, ISceneData sceneData)
		{
			EventTools.Fire(UnloadingSceneEvent, SceneManager.GetActiveScene().name);

			CurrentSceneData = sceneData;
			SceneManager.LoadScene(sceneName);
		}
	}
}
