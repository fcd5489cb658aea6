// Stands in for Unity's UnityEngine.SceneManagement: no scene files; a load clears the scene's objects at the end of the frame and raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single
	}

	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name)
		{
			m_Name = name;
		}

		public string name
		{
			get { return m_Name; }
		}
	}

	public static class SceneManager
	{
		internal static Scene active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void RaiseLoaded()
		{
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}

		internal static void ForgetHandlers()
		{
			sceneLoaded = null;
		}

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static void LoadScene(string sceneName)
		{
			LoadSceneAsync(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var load = new AsyncOperation(sceneName);
			EngineHost.sceneLoads.Add(load);
			return load;
		}
	}
}
