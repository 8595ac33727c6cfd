using System;
using System.Windows;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// Runs code on the application's UI thread: directly when already there, otherwise
	/// synchronously through its Dispatcher.
	/// </summary>
	public static class DispatcherExtensions
	{
		public static void DispatcherInvoke(Action action)
		{
			var dispatcher = Application.Current.Dispatcher;
			if (dispatcher.CheckAccess())
				action();
			else
				dispatcher.Invoke(action);
		}

		public static T DispatcherInvoke<T>(Func<T> func)
		{
			var dispatcher = Application.Current.Dispatcher;
			return dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
		}
	}
}
