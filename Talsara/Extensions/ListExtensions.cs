/*
 * Sorts a List<T> in place by a key taken from each element, comparing the keys through
 * CaseInsensitiveComparer so that string keys ignore case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Talsara.Extensions
{
	public static class ListExtensions
	{
		private class LambdaComparer<T> : CaseInsensitiveComparer, IComparer<T>
		{
			private readonly Func<T, object> keySelector;

			public LambdaComparer(Func<T, object> keySelector)
			{
				if (keySelector == null)
					throw new ArgumentNullException("keySelector");
				this.keySelector = keySelector;
			}

			public int Compare(T x, T y)
			{
				// The selector runs on both elements and the inherited non-generic Compare decides
				// their order from the two resulting key objects.
				return base.Compare(keySelector(x), keySelector(y));
			}
		}

		public static void Sort<T>(this List<T> list, Func<T, object> keySelector)
		{
			list.Sort(new LambdaComparer<T>(keySelector));
		}
	}
}
