using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Talsara.Extensions
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// True when the sequence holds no element.
		/// </summary>
		public static bool None<T>(this IEnumerable<T> source)
		{
			return !source.Any();
		}

		/// <summary>
		/// True when the sequence holds no element.
		/// </summary>
		public static bool Empty<T>(this IEnumerable<T> source)
		{
			return source.None();
		}

		public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
		{
			return source.Where(item => item != null);
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T item in source)
				action(item);
		}

		/// <summary>
		/// Index of the first element that matches, or -1 when none does.
		/// </summary>
		public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			int index = 0;
			foreach (T item in source)
			{
				if (predicate(item)) return index;
				index++;
			}
			return -1;
		}

		public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
		{
			return new ObservableCollection<T>(source);
		}
	}
}
