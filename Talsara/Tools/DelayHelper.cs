using System;
using System.Collections.Generic;
using System.Threading;

namespace Talsara.Tools
{
	public static class DelayHelper
	{
		private static readonly object _lockObject = new object();
		private static readonly Dictionary<string, Timer> _timers = new Dictionary<string, Timer>();

		/// <summary>
		/// Runs the action once, delayInMs after the last call with the same key; each new call
		/// restarts the wait. The action runs on the caller's SynchronizationContext if it has one.
		/// </summary>
		public static void DoOnlyOnce(string key, Action action, int delayInMs)
		{
			var context = SynchronizationContext.Current;
			lock (_lockObject)
			{
				Timer old;
				if (_timers.TryGetValue(key, out old)) old.Dispose();

				Timer timer = null;
				timer = new Timer(state =>
				{
					lock (_lockObject)
					{
						Timer current;
						if (!_timers.TryGetValue(key, out current) || current != timer) return;
						_timers.Remove(key);
						timer.Dispose();
					}
					if (context != null) context.Post(s => action(), null);
					else action();
				});
				_timers[key] = timer;
				timer.Change(delayInMs, Timeout.Infinite);
			}
		}
	}
}
