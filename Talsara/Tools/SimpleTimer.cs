/*
 * Runs a callback once after a delay unless the returned object is cancelled or disposed first,
 * since the delay task watches this object's own token.
 */
using System;

using System.Threading;
using System.Threading.Tasks;

namespace Talsara.Tools
{
	public sealed class SimpleTimer : CancellationTokenSource
	{
		#region Delegates

		public delegate void TimerCallback(object state);

		#endregion

		#region Constructors

		private SimpleTimer()
		{
		}

		private bool _disposed;

		#endregion

		#region Methods

		public static SimpleTimer Start(TimerCallback callback, object state, int intervalMs)
		{
			var cts = new SimpleTimer();
			// Skipped when the delay is canceled; callback and state travel together as the
			// continuation's tuple state.
			Task.Delay(intervalMs, cts.Token).ContinueWith((t, s) =>
				{
					var tuple = (Tuple<TimerCallback, object>) s;
					tuple.Item1(tuple.Item2);
				}, Tuple.Create(callback, state),
				CancellationToken.None,
				TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously,
				TaskScheduler.Default);

			return cts;
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			_disposed = true;
			// Cancelling before base disposal drops a callback still waiting on the delay.
			Cancel();
			base.Dispose(disposing);
		}
		#endregion
	}
}
