/*
 * Sends one event entry through the LogToLoggr sink to a local HttpListener and checks the
 * form-encoded POST that arrives. A free loopback port is found first. The listener is already
 * waiting for a request when the entry is pushed, and the test waits at most 10 s for that
 * request.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Talsara.Logging.Extensions;
using Xunit;

namespace Lie.Tests.LieClient
{
    public class LoggrSinkTests
    {
        [Fact]
        public async Task AnEntryTheSinkReceivesIsPostedToTheLogService()
        {
            // Binding port 0 lets the OS choose a free port, and the probe is stopped again so the
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var address = string.Format("http://127.0.0.1:{0}/Loggr/", port);

            using (var service = new HttpListener())
            {
                service.Prefixes.Add(address);
                service.Start();
                // The context is asked for before the entry is sent; the task completes when the
                // sink's request comes in.
                var request = service.GetContextAsync();
                var entries = new Subject<EventEntry>();
                using (entries.LogToLoggr(address))
                {
                    entries.OnNext(new EventEntry(3, "An unhandled crash occurs.", new object[] { "crash" }, DateTimeOffset.Now,
                        new EventSchema("Lie.Client", "UnhandledException", EventLevel.Critical)));

                    // WhenAny returns the request task only if it finishes within 10 s; otherwise
                    // the delay wins and Assert.Same fails instead of the test hanging.
                    Assert.Same(request, await Task.WhenAny(request, Task.Delay(TimeSpan.FromSeconds(10))));
                    var context = await request;
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // Closing the response lets the sink's post complete.
                    context.Response.Close();

                    Assert.Equal("POST", context.Request.HttpMethod);
                    // The message text arrives URL-encoded, with spaces as '+', and the Critical
                    // level as the lower-case tag.
                    Assert.Contains("text=An+unhandled+crash+occurs.", body);
                    Assert.Contains("tags=critical", body);
                }
            }
        }
    }
}
