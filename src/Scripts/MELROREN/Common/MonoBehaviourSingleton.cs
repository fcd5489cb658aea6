using System;
using UnityEngine;

namespace MELROREN
{
	/// <summary>
	/// A MonoBehaviour of which one instance is reached through <see cref="Instance"/>. An instance placed in a scene
	/// registers itself on Awake; if there is none, <see cref="Instance"/> creates one on a new GameObject that is kept
	/// across scene loads.
	/// </summary>
	public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null) {
					var gameObject = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(gameObject);
					_instance = gameObject.AddComponent<T>();
				}
				return _instance;
			}
		}

		public static bool IsAvailable
		{
			get { return _instance != null; }
		}

		/// <summary>Runs <paramref name="action"/> with the instance, if there is one.</summary>
		public static void DoWith(Action<T> action)
		{
			if (IsAvailable) {
				action(_instance);
			}
		}

		protected virtual void Awake()
		{
			Register(this as T);
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			Unregister(this as T);
		}

		/// <summary>Makes <paramref name="instance"/> the instance, unless there is one already.</summary>
		internal static void Register(T instance)
		{
			if (_instance == null) {
				_instance = instance;
			}
		}

		internal static void Unregister(T instance)
		{
			if (_instance == instance) {
				_instance = null;
			}
		}
	}
}
