/*
 * Pins the Talsara collection, set and statistics helpers with small inputs whose results can be
 * checked by hand; each test builds its own data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talsara.DataStructures;
using Talsara.Extensions;
using Talsara.MathTools;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class DataStructureTests
    {
        [Fact]
        public void SuperArrayViewsChunksFromItsOffset()
        {
            // Two chunks of four, viewed from offset 2: the view skips 1 and 2, so Length is 8 - 2
            // = 6 and index 5 holds 8, while index 6 throws.
            var array = new SuperArray<int>(new[] { new[] { 1, 2, 3, 4 }, new[] { 5, 6, 7, 8 } }, 2);

            Assert.Equal(6, array.Length);
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, array);
            Assert.Equal(8, array[array.Length - 1]);
            Assert.Throws<ArgumentException>(() => array[6]);
            // Offset 3 with length 2 takes 4 and 5, across the chunk boundary; chunks of unequal
            // length, 2 and 1, are rejected.
            Assert.Equal(new[] { 4, 5 }, new SuperArray<int>(new[] { new[] { 1, 2, 3, 4 }, new[] { 5, 6, 7, 8 } }, 3, 2));
            Assert.Throws<ArgumentException>(() => new SuperArray<int>(new[] { new[] { 1, 2 }, new[] { 3 } }));
        }

        [Fact]
        public void SuperMatrixReshapesFlatData()
        {
            // Six values in rows of 3 give 2 rows, so [1, 2] is 6 and the last column is 3, 6;
            // with 3 rows each row holds 2 values; 4 does not divide 6 evenly, and setting it
            // throws.
            var matrix = new SuperMatrix<int>(Enumerable.Range(1, 6), 3);

            Assert.Equal(2, matrix.Rows);
            Assert.Equal(6, matrix[1, 2]);
            Assert.Equal(new[] { 3, 6 }, matrix.GetColumns().Last());
            matrix.Rows = 3;
            Assert.Equal(new[] { 5, 6 }, matrix.GetRows().Last());
            Assert.Throws<InvalidOperationException>(() => matrix.Columns = 4);
        }

        [Fact]
        public void SetOperatorsIgnoreOrder()
        {
            var a = new Set<int> { 1, 2, 3 };
            var b = new Set<int> { 3, 4 };

            // Set equality ignores order; + unites into 5 distinct values and * forms 3 × 2 = 6
            // pairs, each itself a Set, so {4, 2} matches the pair of 2 and 4.
            Assert.True(a - b == new Set<int> { 2, 1 });
            Assert.Equal(5, (a + b).Count);
            Assert.Equal(6, (a * b).Count);
            Assert.Contains(a * b, s => s == new Set<int> { 4, 2 });
            Assert.True(a != b);
        }

        [Fact]
        public void ListExtensionsMoveAndSearch()
        {
            var list = new List<int> { 12, 3, 2, 34, 11, 56 };
            // A positive step moves the run towards the start (34, 11, 56 go from index 3 to 2), a
            // negative one towards the end (3, 2 go from index 1 to 3).
            list.MoveSequence(new[] { 34, 11, 56 }, 1);
            Assert.Equal(new[] { 12, 3, 34, 11, 56, 2 }, list);

            list = new List<int> { 12, 3, 2, 34, 11, 56 };
            list.MoveSequence(new[] { 3, 2 }, -2);
            Assert.Equal(new[] { 12, 34, 11, 3, 2, 56 }, list);

            var set = new List<int> { 1, 2, 3, 4, 5, 6 };
            set.MoveSubSequence(new[] { 4, 5, 6 }, new[] { 5, 6 }, 1);
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 4 }, set);

            var sorted = new[] { "a", "c", "e" };
            Assert.Equal(1, sorted.BinarySearchExtended((x, y) => string.CompareOrdinal(x, y), "c"));
            // A missing item gives the bitwise complement of its insertion point: "d" belongs at
            // index 2.
            Assert.Equal(~2, sorted.BinarySearchExtended((x, y) => string.CompareOrdinal(x, y), "d"));
            Assert.Equal(2, sorted.FindIndex(s => s == "e"));
        }

        [Fact]
        public void StatisticsOfASample()
        {
            var values = new[] { 2.0, 4.0, 6.0 };

            // An even count averages the middle two (1, 2, 3, 4 gives 2.5); Variance divides the
            // squared deviations 4 + 0 + 4 by n - 1 = 2, VarianceP by 3.
            Assert.Equal(4.0, values.Median());
            Assert.Equal(2.5, new[] { 4, 1, 3, 2 }.Median());
            Assert.Equal(4.0, values.Variance());
            Assert.Equal(8.0 / 3, values.VarianceP(), 10);
            Assert.Equal(2.0, values.StandardDeviation(), 10);
            Assert.Equal(4.0, values.Range());
            Assert.Equal(1.0, values.Pearson(new[] { 1.0, 2.0, 3.0 }), 10);
            Assert.Equal(3, new[] { 1, 3, 3, 2 }.Mode());
            Assert.Equal(0, new double[0].Variance());
        }
    }
}
