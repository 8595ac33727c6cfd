using System;
using System.Globalization;
using System.Threading;
using Talsara.EventArgs;
using Talsara.LeakPrevention;
using Talsara.Logging;
using Talsara.Tools;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class ToolsTests
    {
        [Fact]
        public void ReportDataCarriesTheException()
        {
            var report = ReportData.Create(new InvalidOperationException("Speicher voll"));

            Assert.StartsWith("<?xml", report);
            Assert.Contains("<ReportData", report);
            Assert.Contains("Speicher voll", report);
            Assert.Contains("System.InvalidOperationException", report);
            Assert.Contains(Environment.MachineName, report);
        }

        [Fact]
        public void PingUsesTheGivenAddress()
        {
            Assert.True(NetHelper.Ping("localhost"));
            Assert.False(NetHelper.Ping("no-such-host.invalid"));
        }

        [Fact]
        public void DoOnlyOnceRunsOnceAfterTheLastCall()
        {
            int runs = 0;
            // Without a context the action runs on the timer thread, not on xunit's busy workers.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            for (int i = 0; i < 3; i++)
            {
                DelayHelper.DoOnlyOnce("tools-test", () => Interlocked.Increment(ref runs), 50);
            }
            SynchronizationContext.SetSynchronizationContext(context);
            for (int i = 0; i < 100 && runs == 0; i++) Thread.Sleep(50);
            Thread.Sleep(200);

            Assert.Equal(1, runs);
        }

        private int calls;

        private void Handle(object sender, ObjectEventArgs<CultureInfo> e)
        {
            calls++;
        }

        [Fact]
        public void WeakHandlerCallsTheTargetUntilUnregistered()
        {
            EventHandler<ObjectEventArgs<CultureInfo>> subscribed = null;
            var handler = EventHandlerUtils.MakeWeak<ObjectEventArgs<CultureInfo>>(Handle, h => subscribed = h);

            handler(null, new ObjectEventArgs<CultureInfo>(CultureInfo.InvariantCulture));
            Assert.Equal(1, calls);
            ((IDisposable)handler.Target).Dispose();
            Assert.Same(handler, subscribed);
        }
    }
}
