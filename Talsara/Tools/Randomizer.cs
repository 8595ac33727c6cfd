/*
 * Shares one lazily created System.Random behind a static lock for picking, shuffling and weighted
 * selection. Every draw goes through RandomElement while _lockObject is held, because a Random
 * instance is not safe for concurrent use. Setting Seed discards the current generator, so the
 * next draw rebuilds it from that seed and sequences become repeatable; without a seed the clock
 * ticks are used.
 */
using System;

using System.Collections.Generic;
using System.Linq;

namespace Talsara.Tools
{
	public static class Randomizer
	{
		#region Properties

		[Obsolete("Der Randomizer wird statisch genutzt. Die Instance Eigenschaft ist nur für Rückwärtskompabilität.")]
		public static Random Instance => RandomElement;

		public static int? Seed
		{
			get
			{
				return _seed;
			}
			set
			{
				// Assigning the current value keeps the existing generator and its position in the
				// sequence.
				if (_seed == value) { return; }

				_seed = value;

				lock (_lockObject)
				{
					_random = null;
				}
			}
		}
		#endregion

		#region Methods

		public static List<T> GetRandomElements<T>(IEnumerable<T> list, int count)
		{
			// A list is used directly; any other sequence is copied once so it can be indexed.
			return GetRandomElements(list as IList<T> ?? list.ToList(), count);
		}

		/// <summary>
		/// Draws until count distinct non-null elements are found. Nulls and repeats are drawn
		/// again. Throws when count exceeds the number of distinct non-null elements.
		/// </summary>
		public static List<T> GetRandomElements<T>(IList<T> list, int count)
		{
			if (list.Where(e => !Equals(e, null)).Distinct().Count() >= count)
			{
				lock (_lockObject)
				{
					var result = new List<T>();

					while (result.Count < count)
					{
						// Indexes span the whole list, nulls included, so the loop keeps drawing
						// until enough distinct non-null hits land; the check above ensures enough
						// candidates exist.
						var index = RandomElement.Next(list.Count);
						var element = list[index];
						if (!Equals(element, null) && !result.Contains(element))
						{
							result.Add(element);
						}
					}

					return result;
				}
			}
			throw new ArgumentException(
				$"Aus einer Liste mit {list.Count} Elementen sollten {count} Elemente zufällig ausgewählt werden.");
		}

		/// <summary>
		/// Returns null for an empty argument list.
		/// </summary>
		public static object GetRandomObject(params object[] source)
		{
			if (source.Length > 0)
			{
				int randomNumber;
				lock (_lockObject)
				{
					randomNumber = RandomElement.Next(source.Length);
				}
				return source[randomNumber];
			}

			return null;
		}

		public static T GetWeightedElement<T>(List<T> list, int highestLesson)
			where T : IWeightable
		{
			double sumWeighting = 0;

			for (var i = 0; i < list.Count; i++)
			{
				sumWeighting += list[i].GetWeighting(highestLesson);
			}

			double random;
			lock(_lockObject)
			{
				// Example: weights 1 and 3 sum to 4; a draw of 2.5 passes the first element
				// (running total 1) and stops at the second (total 4), so each element wins in
				// proportion to its weight.
				random = RandomElement.NextDouble() * sumWeighting;
			}
				
			var index = 0;
			var temp = 0.0;

			while (true)
			{
				temp += list[index].GetWeighting(highestLesson);
				if (temp >= random)
				{
					return list[index];
				}
				index++;
			}
		}

		public static int Next()
		{
			lock (_lockObject)
			{
				return RandomElement.Next();
			}
		}

		public static double NextDouble()
		{
			lock (_lockObject)
			{
				return RandomElement.NextDouble();
			}
		}

		public static int Next(int max)
		{
			lock (_lockObject)
			{
				return RandomElement.Next(max);
			}
		}

		public static int Next(int min, int max)
		{
			lock (_lockObject)
			{
				return RandomElement.Next(min, max);
			}
		}

		/// <summary>
		/// Draws without replacement from a copy, so the input is untouched; limit caps how many
		/// items come back, and the default returns all of them in random order.
		/// </summary>
		public static IList<T> RandomizeIList<T>(IEnumerable<T> list, int limit = int.MaxValue)
		{
			var result = new List<T>();
			var copyList = new List<T>(list);

			lock (_lockObject)
			{
				while (copyList.Count > 0 && result.Count < limit)
				{
					var index = RandomElement.Next(copyList.Count);
					result.Add(copyList[index]);
					copyList.RemoveAt(index);
				}
			}

			return result;
		}

		public static List<T> RandomizeList<T>(IEnumerable<T> list, int limit)
		{
			var result = new List<T>();
			var copyList = new List<T>(list);

			lock (_lockObject)
			{
				while (copyList.Count > 0 && result.Count < limit)
				{
					var index = RandomElement.Next(copyList.Count);
					result.Add(copyList[index]);
					copyList.RemoveAt(index);
				}
			}

			return result;
		}
		#endregion

		#region Fields

		private static readonly object _lockObject = new object();

		private static Random _random;

		private static int? _seed;

		#endregion

		private static Random RandomElement
		{
			get
			{
				if (_random == null)
				{
					lock (_lockObject)
					{
						if (_random == null)
						{
							// Built only on first use after startup or after a Seed change;
							// without a seed, the ticks are cast to int.
							_random = new Random(Seed ?? (int) DateTime.Now.Ticks);
						}
					}
				}
				return _random;
			}
		}
	}
}
