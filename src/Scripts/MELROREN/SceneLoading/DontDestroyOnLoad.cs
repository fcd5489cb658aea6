using UnityEngine;

namespace MELROREN.SceneLoading
{
	/// <summary>Keeps its GameObject alive when another scene is loaded.</summary>
	public class DontDestroyOnLoad : MonoBehaviour
	{
		private void Awake()
		{
			Object.DontDestroyOnLoad(gameObject);
		}
	}
}
