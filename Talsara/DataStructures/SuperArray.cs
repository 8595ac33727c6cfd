using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Talsara.Extensions;

namespace Talsara.DataStructures
{
    /// <summary>
    /// Erstellt eine Sicht (View) auf ein IEnumerable als ein IList<br />
    /// Das Original IEnumberable wird NICHT geklont, sondern wird intern immer wieder neu aktiv aufgerufen!<br />
    /// </summary>
    /// <remarks>
    /// Die Idee ist, dass man auf vergleichsweise einfache Art und Weise die Wrapper Klasse von der eigentlichen
    /// Funktion entkoppelt wird und eine einheitliche Sicht auf die Daten geliefert bekommt.
    /// Schlußendlich frisst der gain an Flexibilität allerdings in der Regel sehr viel Speicher.
    /// 
    /// Das Ziel dieser Klasse ist es also dann zu helfen, wenn ich ein Objekt aneinanderreihe, ohne dabei die einzelnen nachfolgenden Arrays zu kopieren!
    /// Das ist aus einer praktischen Erwägung heraus bei sehr vielen Millionen Datensätzen je Array sinnvoll.
    /// </remarks>
    public class SuperArray<T> : IEnumerable<T>, IEnumerable
    {
        /// <summary>
        /// Every chunk has the same length, so a logical index maps to a chunk and a slot by plain
        /// division; the arrays are held by reference, never copied.
        /// </summary>
        private readonly List<T[]> chunks;
        private readonly int chunkSize;
        private readonly int offset;
        private readonly int length;

        public SuperArray(IEnumerable<T[]> chunks, int offset = 0, int length = -1)
        {
            if (chunks == null) throw new ArgumentNullException("chunks");

            // The sequence is materialized once, so a lazy source is not enumerated again on every
            // access.
            this.chunks = chunks.ToList();
            if (this.chunks.None()) throw new ArgumentException("Mindestens ein Element muss in der Chunkliste vorhanden sein!");
            if (this.chunks.Any(c => c == null)) throw new ArgumentException("Mindestens ein Element der Chunkliste ist null!");
            // A single chunk may have any length; the equal-length check below only applies when
            // there are two or more.
            chunkSize = this.chunks.First().Length;

            //Sicherstellen, dass die chunks alle eine gleiche Größe haben!
            if (this.chunks.Count > 1 && this.chunks.Any(c => c.Length != chunkSize)) throw new ArgumentException("chunks müssen immer gleich lang sein!");

            // Example: 3 chunks of 4 elements give maxLength 12.
            var maxLength = this.chunks.Count * chunkSize;
            // A negative length means "everything after the offset".
            if (length < 0)
            {
                this.length = maxLength - offset;
            }
            else
            {
                if (length > maxLength)
                    throw new IndexOutOfRangeException(String.Format("Die gewünschte Länge ({0}) ist größer als die mögliche Länge ({1})!", length, maxLength));
                this.length = length;
            }

            //Außerdem prüfen, ob der Offset in einem zulässigen Bereich ist!
            if (offset > maxLength || (maxLength - length) < offset)
                throw new ArgumentException("Offset zu groß!");
            // The offset check uses the length parameter, not this.length, so with the default of
            // -1 the offset is not limited by the length.
            this.offset = offset;
        }

        public T this[int i]
        {
            get
            {
                if (i >= length || i < 0) throw new ArgumentException(String.Format("Der angeforderte Index liegt außerhalb des möglichen Bereichs von [0-{0}]", length - 1), "i");
                // Example: chunkSize 4, offset 2, i 5 gives logical position 7, which is chunk 1,
                // slot 3.
                var chunkIndex = (i + offset) / chunkSize;
                var elementIndex = (i + offset) % chunkSize;
                return chunks[chunkIndex][elementIndex];
            }
        }

        /// <summary>
        /// Die maximale Länge des Arrays
        /// </summary>
        public int Length { get { return length; } }
        /// <summary>
        /// Der Annfangsoffset des Arrays
        /// </summary>
        public int Offset { get { return offset; } }
        /// <summary>
        /// Die einzelnen internen Arrays in der Reihenfolge ihrer Aufnahme!
        /// </summary>
        public IEnumerable<T[]> Chunks
        {
            // Wraps the list so callers cannot add or remove chunks, but the arrays inside can
            // still be written to.
            get { return new ReadOnlyCollection<T[]>(chunks); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Flattens all chunks and then skips the offset, so enumeration walks the skipped
            // elements again each time instead of jumping to them.
            return chunks
                .SelectMany(c => c)
                .Skip(offset)
                .Take(length)
                .GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
