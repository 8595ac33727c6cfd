/*
 * Covers the exception report builder, the ping helper and weak event handlers from the Talsara
 * tools.
 */
using System;
using System.Globalization;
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
            // The report is XML text carrying the message, the exception's full type name and the
            // machine name.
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
            // The local host has to answer; a null address must give false rather than throw.
            Assert.True(NetHelper.Ping("localhost"));
            Assert.False(NetHelper.Ping(null));
        }

        /// <summary>
        /// Counts calls of Handle; xUnit makes a new class instance for each test, so the count
        /// starts at 0.
        /// </summary>
        private int calls;

        private void Handle(object sender, ObjectEventArgs<CultureInfo> e)
        {
            calls++;
        }

        [Fact]
        public void WeakHandlerCallsTheTargetUntilUnregistered()
        {
            EventHandler<ObjectEventArgs<CultureInfo>> subscribed = null;
            // The second delegate receives the wrapper itself, which the Assert.Same after Dispose
            // checks; the wrapper's Target is the disposable part.
            var handler = EventHandlerUtils.MakeWeak<ObjectEventArgs<CultureInfo>>(Handle, h => subscribed = h);

            handler(null, new ObjectEventArgs<CultureInfo>(CultureInfo.InvariantCulture));
            Assert.Equal(1, calls);
            ((IDisposable)handler.Target).Dispose();
            Assert.Same(handler, subscribed);
        }
    }
}
