using System;
using System.Windows;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Size"/>
	/// </summary>
	public static class SizeExtensions
	{
		/// <summary>
		/// Returns true when on of width or height is not 0
		/// </summary>
		/// <returns>Returns true when on of width or height is not 0, otherwise false</returns>
		public static bool IsNonZero(this Size size)
		{
			// A dimension counts as zero only below Double.Epsilon, so any tiny positive width or
			// height makes the size non-zero.
			return Math.Abs(size.Width) > Double.Epsilon || Math.Abs(size.Height) > Double.Epsilon;
		}

		/// <summary>
		/// The is zero.
		/// </summary>
		/// <returns>The <see cref="bool"/>.</returns>
		public static bool IsZero(this Size size)
		{
			return !IsNonZero(size);
		}
	}
}
