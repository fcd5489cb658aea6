using System;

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
	}
}
