using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods which drastically simplifies common actions performed with <see cref="Visual"/>'s.
	/// </summary>
	/// <see cref="FrameworkElementExtensions"/>
	/// <seealso cref="DependencyObject"/>
	public static class VisualExtensions
	{
		/// <summary>
		/// Duplicates the specified <see cref="Visual"/>
		/// </summary>
		/// <typeparam name="T">The type of the visual</typeparam>
		/// <param name="visual">The original visual</param>
		/// <returns>The duplicate of the visual</returns>
		/// <remarks>Works only with complete visuals, which are really serializable.</remarks>
		/// <exception cref="ArgumentNullException"></exception>
		/// <seealso cref="DependencyObject"/>
		public static T Duplicate<T>(this T visual) where T : Visual
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}

			using (var memoryStream = new MemoryStream())
			{
				// The copy is made through a XAML round trip. Only what XamlWriter serializes
				// survives: bindings become their current values and event handlers are dropped.
				XamlWriter.Save(visual, memoryStream);
				memoryStream.Seek(0, SeekOrigin.Begin);
				// The result is null if the loaded root is not of type T.
				return XamlReader.Load(memoryStream) as T;
			}
		}
	}
}
