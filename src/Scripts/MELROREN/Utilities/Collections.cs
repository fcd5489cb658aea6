using System.Collections.Generic;

namespace MELROREN.Utilities
{
	public static class Collections
	{
		/// <summary>A read-only collection of the distinct items of all the given collections, in order.</summary>
		public static ICollection<T> Union<T>(params ICollection<T>[] collections)
		{
			var result = new List<T>();
			foreach (var collection in collections) {
				foreach (var item in collection) {
					if (!result.Contains(item)) result.Add(item);
				}
			}
			return result.AsReadOnly();
		}
	}
}
