using System;
using MELROREN;
using UnityEngine.EventSystems;

namespace IXBERO.UI
{
	/// <summary>
	/// A UIBehaviour of which one instance is reached through <see cref="Instance"/>: registered and created as for
	/// <see cref="MonoBehaviourSingleton{T}"/>.
	/// </summary>
	public abstract class UIBehaviourSingleton<T> : UIBehaviour where T : UIBehaviour
	{
		public static T Instance
		{
			get { return MonoBehaviourSingleton<T>.Instance; }
		}

		public static bool IsAvailable
		{
			get { return MonoBehaviourSingleton<T>.IsAvailable; }
		}

		/// <summary>Runs <paramref name="action"/> with the instance, if there is one.</summary>
		public static void DoWith(Action<T> action)
		{
			MonoBehaviourSingleton<T>.DoWith(action);
		}

		protected override void Awake()
		{
			base.Awake();
			MonoBehaviourSingleton<T>.Register(this as T);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			MonoBehaviourSingleton<T>.Unregister(this as T);
		}
	}
}
