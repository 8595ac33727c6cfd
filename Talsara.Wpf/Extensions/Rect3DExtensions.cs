using System.Windows.Media.Media3D;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Rect3D"/>
	/// </summary>
	/// <see cref="Rect3D"/>
	/// <see cref="Model3DExtensions"/>
	/// <see cref="Visual3DExtensions"/>
	public static class Rect3DExtensions
	{
		/// <summary>
		/// Gets the center of the given Rect3D.
		/// </summary>
		/// <param name="rectangle">The rect3d.</param>
		/// <returns>The center vector.</returns>
		public static Vector3D GetCenter(this Rect3D rectangle)
		{
			var center = (Vector3D)rectangle.Location;
			var size = (Vector3D)rectangle.Size;
			// Centre equals the corner plus half the size, e.g. a corner at (0,0,0) with size
			// (2,4,6) gives (1,2,3). An empty Rect3D has an infinite corner and negative size, so
			// its centre is not meaningful.
			return center + (size / 2);
		}
	}
}
