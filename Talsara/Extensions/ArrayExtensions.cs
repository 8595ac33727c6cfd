/*
 * Lazily yields each cell of a two-dimensional array in row-major order.
 */
using System.Collections.Generic;

namespace Talsara.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Flattens a 2D-Map via yield statements
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this T[,] map)
        {
            for (var row = 0; row < map.GetLength(0); row++)
            {
                for (var col = 0; col < map.GetLength(1); col++)
                {
                    // For a 2x3 map this yields [0,0], [0,1], [0,2], then [1,0].
                    yield return map[row, col];
                }
            }
        }
    }
}
