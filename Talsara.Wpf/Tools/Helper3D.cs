/*
 * Computes the smallest axis-aligned box that encloses a set of 3D bounding boxes. It takes the
 * per-axis minimum of all lower corners and the maximum of all upper corners; the params overload
 * only forwards to the enumerable one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Talsara.Wpf.Tools
{
    public static class Helper3D
    {
        /// <summary>Vereinigt mehrere Bounding-Boxen. </summary>
        /// <param name="bounds">Bounding-Boxen.</param>
        /// <returns>Gesamtheit aller Bounding-Boxen.</returns>
        public static Rect3D CombineBounds(params Rect3D[] bounds)
        {
            return CombineBounds(bounds.Select(x => x));
        }

        /// <summary>Vereinigt mehrere Bounding-Boxen. </summary>
        /// <param name="bounds">Bounding-Boxen.</param>
        /// <returns>Gesamtheit aller Bounding-Boxen.</returns>
        public static Rect3D CombineBounds(IEnumerable<Rect3D> bounds)
        {
            if (bounds == null) { throw new ArgumentNullException("bounds"); }

            var array = bounds.ToArray();
            // No boxes yields default(Rect3D), a zero-sized box at the origin rather than
            // Rect3D.Empty; a single box is returned unchanged.
            if (array.Length < 1) { return default(Rect3D); }
            if (array.Count() == 1) { return array.Single(); }

            var lowerBound = new Vector3D(array[0].X, array[0].Y, array[0].Z);
            var upperBound = new Vector3D(array[0].X + array[0].SizeX, array[0].Y + array[0].SizeY, array[0].Z + array[0].SizeZ);

            for (var i = 1; i < array.Length; i++)
            {
                var b = array[i];
                lowerBound = new Vector3D(Math.Min(lowerBound.X, b.X), Math.Min(lowerBound.Y, b.Y), Math.Min(lowerBound.Z, b.Z));
                upperBound = new Vector3D(Math.Max(upperBound.X, b.X + b.SizeX), Math.Max(upperBound.Y, b.Y + b.SizeY), Math.Max(upperBound.Z, b.Z + b.SizeZ));
            }

            // Converts the corners back to position plus size. Example: (0,0,0, size 1,1,1) and
            // (2,-1,0, size 1,1,3) give lower (0,-1,0) and upper (3,1,3), so the result is
            // (0,-1,0, size 3,2,3).
            return new Rect3D(lowerBound.X, lowerBound.Y, lowerBound.Z, upperBound.X - lowerBound.X, upperBound.Y - lowerBound.Y, upperBound.Z - lowerBound.Z);
        }
    }
}
