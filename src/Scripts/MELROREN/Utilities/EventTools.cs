using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MELROREN.Utilities
{
	/// <summary>
	/// Null-safe firing of events and callbacks: <c>EventTools.Fire(SomeEvent, args)</c> or <c>SomeEvent.Fire(args)</c>.
	/// </summary>
	public static class EventTools
	{
		public static void Fire(this Action handler)
		{
			if (handler != null) handler();
		}

		public static void Fire<T>(this Action<T> handler, T arg)
		{
			if (handler != null) handler(arg);
		}

		public static void Fire<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
		{
			if (handler != null) handler(arg1, arg2);
		}

		public static void Fire<T1, T2, T3>(this Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
		{
			if (handler != null) handler(arg1, arg2, arg3);
		}

		public static void Fire<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> handler, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (handler != null) handler(arg1, arg2, arg3, arg4);
		}

		/// <summary>Fires a delegate of any other type with the given arguments.</summary>
		public static void Fire(this Delegate handler, params object[] args)
		{
			if (handler == null) return;
			try {
				handler.DynamicInvoke(args);
			}
			catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
