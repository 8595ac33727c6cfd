using System;
using System.Threading;

namespace Talsara.Tools
{
	/// <summary>
	/// Raises GcApproachingCollection when the runtime announces a full garbage collection.
	/// </summary>
	public static class GarbageCollectorHelper
	{
		private static Thread _thread;

		public static event EventHandler GcApproachingCollection;

		/// <summary>
		/// Full collection notices need the non-concurrent GC (gcConcurrent enabled="false");
		/// where the runtime refuses them, nothing is started.
		/// </summary>
		public static void Start()
		{
			if (_thread != null) return;
			try
			{
				GC.RegisterForFullGCNotification(10, 10);
			}
			catch (InvalidOperationException)
			{
				return;
			}
			catch (NotImplementedException)
			{
				return;
			}
			_thread = new Thread(WaitForFullGc) { IsBackground = true, Name = "GarbageCollectorHelper" };
			_thread.Start();
		}

		private static void WaitForFullGc()
		{
			while (true)
			{
				if (GC.WaitForFullGCApproach() == GCNotificationStatus.Succeeded)
				{
					var handler = GcApproachingCollection;
					if (handler != null) handler(null, System.EventArgs.Empty);
				}
				GC.WaitForFullGCComplete();
			}
		}
	}
}
