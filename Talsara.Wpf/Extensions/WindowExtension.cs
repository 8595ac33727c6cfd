using System.Windows;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Window"/>
	/// </summary>
	public static class WindowExtension
	{
		/// <summary>
		/// Centers the owner.
		/// </summary>
		/// <param name="window">The window.</param>
		public static void CenterOwner(this Window window)
		{
			if (window.Owner != null)
			{
				// Centring uses ActualHeight and ActualWidth, which are 0 before the window has
				// been laid out, so a window that has not been shown is placed by its top-left
				// corner.
				double top = window.Owner.Top + ((window.Owner.ActualHeight - window.ActualHeight) / 2);
				double left = window.Owner.Left + ((window.Owner.ActualWidth - window.ActualWidth) / 2);

				// Negative coordinates are clamped to 0, which assumes the primary screen starts
				// at the origin.
				window.Top = top < 0 ? 0 : top;
				window.Left = left < 0 ? 0 : left;
			}
		}

		/// <summary>
		/// Gets the top window for the Application instance.
		/// </summary>
		/// <param name="application">The application.</param>
		/// <returns>The top window.</returns>
		public static Window GetTopWindow(this Application application)
		{
			//sanity check for WindowsFormsHost
			if (application == null || application.Windows.Count == 0)
				return null;

			//return topmost visible window
			for (int i = application.Windows.Count - 1; i >= 0; i--)
			{
				Window temp = application.Windows[i];
				if (temp != null && temp.IsVisible)
					return temp;
			}
			return null;
		}
	}
}
