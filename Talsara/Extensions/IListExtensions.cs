using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Talsara.Extensions
{
	public static class IListExtensions
	{
		/// <summary>
		/// Fügt die Elemente der gegebenen allgemeinen Collection an das Ende der Liste an.
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		/// <param name="list">Die Liste in welche die Elemente der gegebenen Collection eingefügt werden.</param>
		/// <param name="oToAddCollection">Die Collection, dessen Elemente in die gegebene Liste eingefügt werden.</param>
		public static void AddRange<T>(this IList<T> list, IEnumerable<T> oToAddCollection)
		{
			// Items are added one by one in enumeration order, so a failing Add leaves the items
			// before it already in the list; a null source throws when enumerated.
			foreach (T item in oToAddCollection)
				list.Add(item);
		}

		/// <summary>
		/// Fügt die Elemente der gegebenen allgemeinen Collection an das Ende der Collection an.
		/// <para>Diese Methode ist funktionsgleich mit List.AddRange des .NET Frameworks, ergänzt diese aber um die Testfall und Exceptionbeschreibungen. Zudem ist es eine generische Methode, und erfordert eine Verwendung des Using-Kontexts.</para>
		/// <para>ACHTUNG: Achtet darauf kein Root Object, wie z.B. einen Business Service, der abstrakt vererbbaren Collection hinzuzufügen. Diese Extension sollte nur für NonRoot-Objekte verwendet werden.</para>
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		/// <param name="list">Die Liste in welche die Elemente der gegebenen Collection eingefügt werden.</param>
		/// <param name="collection">Die non-generische Collection, dessen Elemente in die gegebene Liste eingefügt werden.</param>
		/// <exception cref="InvalidCastException">Ein Element der gegebenen Collection kann nicht zu T umgewandelt werden.</exception>
		public static void AddRange<T>(this IList<T> list, IEnumerable collection)
		{
			// Each item is cast to T before adding, so a non-T item throws InvalidCastException
			// after the earlier items were already appended.
			foreach (object item in collection)
				list.Add((T)item);
		}

		/// <summary>
		/// Entfernt die ersten Vorkommen aller Elemente der gegebenen non-generischen Collection aus der generischen Liste.
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente</typeparam>
		/// <param name="list">Die Liste, dessen Elemente entfernt werden sollen.</param>
		/// <param name="collection">Die Collection, deren Elemente entfernt werden sollen.</param>
		/// <exception cref="InvalidCastException">Ein Element der gegebenen Collection kann nicht zu T umgewandelt werden.</exception>
		public static void RemoveRange<T>(this IList<T> list, IEnumerable collection)
		{
			// Only the first equal occurrence is removed per item; items not in the list are
			// ignored, and duplicates in the collection remove that many occurrences.
			foreach (object oItem in collection)
				list.Remove((T)oItem);
		}

		/// <summary>
		/// Bewegt eine Subsequenz von Elementen einer generischen Menge, welche in ihrer Reihenfolge bereits gegeben ist um eine Anzahl an Plätzen innerhalb der Ursprungsmenge.
		/// <para>Achtung: Die Ursprungsmenge hat Totalordnung und enthält weder mehrfache Items noch null's.
		/// Ebenso hat die Sequenz keine mehrfachen oder null-Werte.</para>
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		/// <param name="list">Die Ursprungsmenge, das Set. Muss totalgeordnet sein und darf keine null-Werte oder Mehrfache Items enthalten.</param>
		/// <param name="sequence">Die Sequenz mit Elementen bei dieser, veränderten Sequenzposition ist, als davor. Die Reihenfolge der Elemente muss dennoch gleich bleiben.</param>
		/// <param name="positions">Die Anzahl an Plätzen die diese Sequenz innerhalb der Ursprungsliste verschoben wird. Positive Zahlen für den Vorwärtsgang und negative für den Rückwärtsgang. Bei null wird nichts verändert.</param>
		/// <example>
		/// Angenommen man besitzt eine Liste: { 12, 3, 2, 34, 11, 56 } und eine Sequenz { 34, 11, 56 }, wie muss man diese Sequenz Verschieben?
		/// <para>Antwort: list.MoveSequence(sequence, 1) führt zu: { 12, 3, 34, 11, 56, 2 }.</para>
		/// <para>ODER: Mit der Sequenz { 3, 2 } führt list.MoveSequence(sequence, -2) zu: { 12, 34, 11, 3, 2, 56 }.</para>
		/// </example>
		public static void MoveSequence<T>(this IList<T> list, IEnumerable<T> sequence, int positions = 1)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			// For an int these checks only reject exactly Int32.MaxValue and Int32.MinValue, which
			// also keeps Math.Abs in ShiftDown from overflowing.
			if (positions >= Int32.MaxValue)
				throw new ArgumentException("Die Anzahl an Positionsbewegungen liegt über dem möglichen Maximum!", "positions");
			if (positions <= Int32.MinValue)
				throw new ArgumentException("Die Anzahl an Positionsbewegungen liegt unter dem möglichen Minimum!", "positions");
			// Short-Exits:
			if (positions == 0) return;
			if (sequence == null) return;
			// None() is called on the list and the array as an emptiness test; an empty list or
			// empty sequence leaves the list unchanged.
			if (list.None()) return;
			T[] arrSequence = sequence.ToArray();
			if (arrSequence.None()) return;
			// Wenn in der Liste/Set mehrfache Items vorhanden sind, dann darf es keine Sequenzbewegung geben!
			if (list.Select(item => list.Count(li => Equals(li, item))).Any(amount => amount != 1))
				throw new ArgumentException("Es sind mehrfache gleiche Elemente in der Ursprungsliste vorhanden. Es muss aber eine Totalordnung gelten, wenn die Sequenz verändert werden soll!");
			if (arrSequence.Distinct().Count() < arrSequence.Length)
				throw new InvalidOperationException("Es sind mehrfache gleiche Elemente in der Sequenz vorhanden!");
			// An element of the sequence that is not in the list gives IndexOf -1 and thus intMin
			// -1; only min and max are used, so the sequence is treated as the contiguous range
			// between them.
			int[] arrIndices = arrSequence.Select(list.IndexOf).ToArray();
			int intMin = arrIndices.Min();
			int intMax = arrIndices.Max();
			// Positive positions move the range toward the front by taking items before it and
			// reinserting them behind it, e.g. { 12, 3, 2, 34, 11, 56 } with range 3..5 and 1
			// gives { 12, 3, 34, 11, 56, 2 }.
			if (positions > 0)
				ShiftUp(list, intMin, intMax, positions);
			else
				ShiftDown(list, intMin, intMax, positions);
		}
		
		/// <summary>
		/// Bewegt die erste Subsequenz von Elementen einer generischen Menge innerhalb einer Ursprungsmenge, welche ALLE in ihrer Reihenfolge bereits gegeben sind, um eine Anzahl an Plätzen innerhalb der Ursprungsmenge, aber ohne die Anderen Elemente zu bewegen!
		/// <para>Achtung: Die Ursprungsmenge UND die Subsequenz haben Totalordnung und enthalten weder mehrfache Items noch null's.
		/// Ebenso hat die Sequenz keine mehrfachen oder null-Werte in der Bewegungsmenge.</para>
		/// <para>ALLE Items der Subsequenz sind bereits in der Ursprungsmenge vorhanden. Deren Reihenfolge und Menge sind 100% bekannt!</para>
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		/// <param name="set">Die Ursprungsmenge, das Set. Muss totalgeordnet sein und darf keine null-Werte oder Mehrfache Items enthalten.</param>
		/// <param name="subSetEnumerable">Die Sequenz mit Elementen bei dieser, veränderten Sequenzposition ist, als davor. Die Reihenfolge der Elemente muss dennoch gleich bleiben.</param>
		/// <param name="sequenceEnumerable">Die Bewegungssequenz, welche innerhalb der Ursprungsmenge verschoben wird. Sie darf nicht mehrfache Elemente besitzen, muss aber in der Bewegungsmenge teilweise auftauchen.</param>
		/// <param name="positions">Die Anzahl an Plätzen die diese Sequenz innerhalb der Ursprungsliste verschoben wird. Positive Zahlen für den Vorwärtsgang und negative für den Rückwärtsgang. Bei null wird nichts verändert.</param>
		/// <example>
		/// Angenommen man besitzt eine Liste: { 1, 2, 3, 4, 5, 6 } und eine Sequenz { 4, 5, 6 } eine Bewegungssequenz { 5, 6 } wie muss man diese Sequenz Verschieben?
		/// <para>Antwort: set.MoveSubSequence(subsequence, sequence, 1) führt zu: { 1, 2, 3, 5, 6, 4 }.</para>
		/// <para>ODER: Mit der Bewegungssequenz { 4 } führt set.MoveSubSequence(subsequence, sequence, -1) zu: { 1, 2, 3, 5, 4, 6 }.</para>
		/// </example>
		public static void MoveSubSequence<T>(this IList<T> set, IEnumerable<T> subSetEnumerable, IEnumerable<T> sequenceEnumerable, int positions = 1)
		{
			if (set == null)
				throw new ArgumentNullException("set");
			if (subSetEnumerable == null)
				throw new ArgumentNullException("subSetEnumerable");
			if (positions >= Int32.MaxValue)
				throw new ArgumentException("Die Anzahl an Positionsbewegungen liegt über dem möglichen Maximum!", "positions");
			if (positions <= Int32.MinValue)
				throw new ArgumentException("Die Anzahl an Positionsbewegungen liegt unter dem möglichen Minimum!", "positions");
			// Short-Exits:
			if (positions == 0) return;
			if (sequenceEnumerable == null) return;
			if (set.None()) return;
			T[] sequence = sequenceEnumerable.ToArray();
			if (sequence.None()) return;
			List<T> subSet = subSetEnumerable.ToList();
			// SetIndex is the position in the whole list and SubSetIndex the position within the
			// group; both are taken before any removal and are relied on below.
			var indices = subSet.Select(e => new { Element = e, SetIndex = set.IndexOf(e), SubSetIndex = subSet.IndexOf(e) }).ToList();
			// Only group members also in the moving sequence count; if none of them is, nothing
			// moves.
			var intersectedIndices = indices.Where(m => sequence.Contains(m.Element)).ToList();
			if (intersectedIndices.None()) return;
			if (positions > 0)
			{
				int intMinSubSetIndex = intersectedIndices.Min(m => m.SubSetIndex);
				// Bei der ersten Gruppeställe ist nichts verschiebbar:
				if (intMinSubSetIndex < 1) return;
				// Positive moves take up to positions group members directly before the first
				// moved element, never more than precede it, and put them behind the last
				// moved element.
				var toShift = indices.Skip(intMinSubSetIndex - Math.Min(intMinSubSetIndex, positions)).Take(Math.Min(intMinSubSetIndex, positions)).ToArray();
				int intMaxSetIndex = intersectedIndices.Max(m => m.SetIndex);
				// Schneide dann die definierte Anzal an Liste aus der Ursprungsliste raus:
				foreach (var item in toShift.OrderByDescending(e => e.SetIndex))
					set.RemoveAt(item.SetIndex);
				// Und setze die Elemente hinter der Gruppe ein:
				foreach (var ind in toShift.OrderByDescending(e => e.SetIndex))
					set.Insert(intMaxSetIndex - toShift.Length + 1, ind.Element);
				return;
			}
			// Number of group members after the last moved element; with none, a backward move is
			// impossible.
			int intMaxSubSetIndex = (subSet.Count - intersectedIndices.Max(m => m.SubSetIndex) - 1);
			// Bei der letzten Gruppenstelle ist nichts verschiebbar:
			if (intMaxSubSetIndex < 1) return;
			// The items following the moved part are sorted descending by list position so that
			// repeated inserts at one index restore their original order.
			var toShiftBack = indices.Skip(intersectedIndices.Max(m => m.SubSetIndex) + 1).Take(Math.Min(intMaxSubSetIndex, Math.Abs(positions))).OrderByDescending(e => e.SetIndex).ToArray();
			// Schneide dann die definierte Anzal an Liste aus der Ursprungsliste raus:
			foreach (var item in toShiftBack.OrderByDescending(e => e.SetIndex))
				set.RemoveAt(item.SetIndex);
			// Items removed here all lie after the moved part, so the first moved element's stored
			// index is still correct as the insertion point.
			int intMinSetIndex = intersectedIndices.Min(m => m.SetIndex);
			// Und setze die Elemente vor der Gruppe ein:
			foreach (var ind in toShiftBack)
				set.Insert(intMinSetIndex, ind.Element);
		}
		
		/// <summary>
		/// Überschreibene Methode von MoveSubSequence. Arbeitet aber mit Spezifikationen, die aus einer Gruppierungsfunktion entstammen.
		/// <para>Siehe MoveSubsequence-Kommentierung zu denen weiteren Spezifikationen.</para>
		/// </summary>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		/// <param name="set">Siehe MoveSubsequence-Kommentierung.</param>
		/// <param name="predicate">Die Gruppierungsfunktion, welche zu genau der Teilmenge gelangt, welche anschließend in positions verändert werden soll.</param>
		/// <param name="sequenceEnumerable">Siehe MoveSubsequence-Kommentierung.</param>
		/// <param name="positions">Siehe MoveSubsequence-Kommentierung.</param>
		public static void MoveSubSequence<T>(this IList<T> set, Func<T, bool> predicate, IEnumerable<T> sequenceEnumerable, int positions = 1)
		{
			if (set == null)
				throw new ArgumentNullException("set");
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			if (sequenceEnumerable == null)
				throw new ArgumentNullException("sequenceEnumerable");
			// The group is taken in list order, which MoveSubSequence needs for its SubSetIndex
			// positions.
			List<T> subSequence = set.Where(predicate).ToList();
			if (subSequence.None()) return;
			set.MoveSubSequence(subSequence, sequenceEnumerable, positions);
		}

		/// <summary>
		/// <para>Dies ist ein Wrapper um den indirekten generischen BinarySearch, so wie er noch nicht von MS vorimplementeriert wurde.</para>
		/// </summary>
		/// <remarks>Die Laufzeit beträgt O(log n). Die Collection muss sortiert sein.</remarks>
		/// <typeparam name="T">Ein Typparamater der über Interfaces und Subklassen bestimmt werden kann. Wird nur innerhalb IList verwendet.</typeparam>
		/// <typeparam name="TU">Ein Typparamater der über Interfaces und Subklassen bestimmt werden kann. Wird nur innerhalb spezifischen Methode verwendet.</typeparam>
		/// <param name="collection">Die sortierte Liste.</param>
		/// <param name="comparer">Der indirekte Divider. (Divide and Conquer)</param>
		/// <param name="target">Der zu findende Wert (Prädikat)</param>
		/// <returns>Der gesuchte Wert oder das Bit-wise Compliment (<tt>~</tt>)
		/// des Punktes, bei dem der Wert gefunden werden kann, aber ebenfalls ein negativen Wert bekommt.</returns>
		/// <example>
		/// <para>Hier ein Beispiel um quasi indirekt nach Adressen in einer Adressliste zu suchen:</para>
		/// <code>
		/// List{Adresse} adrListe als Ausgangslage.
		/// 
		/// Func{Adresse, String, int} compAhnd = (x, y) => CaseInsensitiveComparer.Default.Compare(x.Postleitzahl, y);
		/// int intIf = adrListe.BinarySearchExtended(compAhnd, u.Postleitzahl);
		/// </code>
		/// </example>
		public static int BinarySearchExtended<T, TU>(this IList<T> collection, Func<T, TU, int> comparer, TU target)
		{
			// The list must be sorted consistently with comparer; otherwise the result is
			// meaningless.
			int intStart = 0;
			int intEnd = collection.Count - 1;
			while (intStart <= intEnd)
			{
				// Computing the midpoint as start plus half the distance avoids int overflow of
				// start + end.
				int intCenter = intStart + ((intEnd - intStart) >> 1);
				int intComp = comparer.Invoke(collection[intCenter], target);
				if (intComp == 0)
					return intCenter;
				// Liegt der gesuchte Wert rechts vom Mittelpunkt?:
				if (intComp < 0) intStart = intCenter + 1;
				else intEnd = intCenter - 1;
			}
			// Not found returns the bitwise complement of the insertion point, always negative;
			// e.g. inserting before index 0 gives -1.
			return ~intStart;
		}

		/// <summary>
		/// Bewegt einen definierten Bereich um einige Plätze nach hinten.
		/// </summary>
		/// <param name="list">Die Liste, dessen Elemente verschoben werden.</param>
		/// <param name="sequenceStart">Das Startelement des zu verschiebenden Bereiches.</param>
		/// <param name="sequenceEnd">Das Endelement des zu verschiebenden Bereiches.</param>
		/// <param name="positions">Die Menge an Plätzen um die die Sequenz nach hinten verschoben wird.</param>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		private static void ShiftDown<T>(IList<T> list, int sequenceStart, int sequenceEnd, int positions)
		{
			// Number of items after the range, which is the most a backward move can take.
			int intAddressed = list.Count - sequenceEnd - 1;

			if (positions < 0 && Math.Abs(positions) > intAddressed)
				positions = -intAddressed;
			T[] subSequence = list.Skip(sequenceEnd + 1).Take(Math.Abs(positions)).ToArray();
			// Sequenz aus der Liste Nehmen,
			// und den neu frei gewordenen Platz wieder auffüllen.
			list.RemoveRange(subSequence);
			for (int i = 0; i < subSequence.Length; i++)
				list.Insert(i + sequenceStart, subSequence[i]);
		}

		/// <summary>
		/// Bewegt einen definierten Bereich um einige Plätze nach vorne.
		/// </summary>
		/// <param name="list">Die Liste, dessen Elemente verschoben werden.</param>
		/// <param name="sequenceStart">Das Startelement des zu verschiebenden Bereiches.</param>
		/// <param name="sequenceEnd">Das Endelement des zu verschiebenden Bereiches.</param>
		/// <param name="positions">Die Menge an Plätzen um die die Sequenz nach vorne verschoben wird.</param>
		/// <typeparam name="T">Der Typ der Listenelemente.</typeparam>
		private static void ShiftUp<T>(IList<T> list, int sequenceStart, int sequenceEnd, int positions)
		{
			int intAddressed = sequenceStart;

			// The move is clamped to the number of items before the range.
			if (positions > intAddressed)
				positions = intAddressed;
			T[] subSequence = list.Skip(sequenceStart - positions).Take(positions).ToArray();
			// Sequenz aus der Liste Nehmen,
			// und den neu frei gewordenen Platz wieder auffüllen.
			list.RemoveRange(subSequence);
			for (int i = 0; i < subSequence.Length; i++)
				list.Insert(i + sequenceEnd - positions + 1, subSequence[i]);
		}
	}
}
