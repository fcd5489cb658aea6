using System;
using System.Collections.Generic;

namespace IXBERO.Core.Utilities
{
	/// <summary>
	/// List queries that return lists. They take an IList, so for lists and arrays they win over System.Linq's where both are imported.
	/// </summary>
	public static class ListExtensions
	{
		public static List<T> Where<T>(this IList<T> list, Func<T, bool> predicate)
		{
			var result = new List<T>();
			foreach (var item in list) {
				if (predicate(item)) result.Add(item);
			}
			return result;
		}

		public static List<T> FindAll<T>(this IList<T> list, Predicate<T> match)
		{
			return list.Where(item => match(item));
		}

		/// <summary>The items of the list that are not in <paramref name="other"/>.</summary>
		public static List<T> Except<T>(this IList<T> list, IEnumerable<T> other)
		{
			var excluded = new HashSet<T>(other);
			return list.Where(item => !excluded.Contains(item));
		}

		public static List<TOut> Select<TIn, TOut>(this IList<TIn> list, Func<TIn, TOut> selector)
		{
			var result = new List<TOut>(list.Count);
			foreach (var item in list) {
				result.Add(selector(item));
			}
			return result;
		}

		public static List<T> ToList<T>(this IList<T> list)
		{
			return new List<T>(list);
		}

		/// <summary>A random item of the list.</summary>
		public static T PickRandom<T>(this IList<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
