using System.Windows.Media;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Color"/>
	/// </summary>
	public static class ColorExtensions
	{
		/// <summary>
		/// The complementary colour; the alpha channel is kept.
		/// </summary>
		public static Color Invert(this Color color)
		{
			return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
		}
	}
}
