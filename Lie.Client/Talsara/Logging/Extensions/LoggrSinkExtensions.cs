using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Lie.Client.Properties;

namespace Talsara.Logging.Extensions
{
    /// <summary>
    /// Sends the log entries to the remote log service (Loggr) whose address Settings.LoggrUrl
    /// names.
    /// </summary>
    public static class LoggrSinkExtensions
    {
        public static SinkSubscription<LoggrSink> LogToLoggr(this IObservable<EventEntry> eventStream)
        {
            return eventStream.LogToLoggr(Settings.Default.LoggrUrl);
        }

        public static SinkSubscription<LoggrSink> LogToLoggr(this IObservable<EventEntry> eventStream, string loggrUrl)
        {
            var sink = new LoggrSink(new Uri(loggrUrl));
            return new SinkSubscription<LoggrSink>(eventStream.Subscribe(sink), sink);
        }
    }

    /// <summary>
    /// Posts each entry it receives as a form (text, source, tags, data) to the log service. A post
    /// runs in the background; one that fails is dropped, so logging never stops the program.
    /// </summary>
    public sealed class LoggrSink : IObserver<EventEntry>, IDisposable
    {
        private readonly HttpClient client = new HttpClient();

        private readonly Uri address;

        public LoggrSink(Uri address)
        {
            this.address = address;
        }

        public void OnNext(EventEntry value)
        {
            var fields = new Dictionary<string, string>
            {
                { "text", value.FormattedMessage ?? value.Schema.TaskName },
                { "source", value.Schema.ProviderName },
                { "tags", value.Schema.Level.ToString().ToLowerInvariant() },
                { "data", string.Join(Environment.NewLine, value.Payload.Select(p => Convert.ToString(p, CultureInfo.InvariantCulture))) },
                { "created", value.GetFormattedTimestamp("o") }
            };
            client.PostAsync(address, new FormUrlEncodedContent(fields))
                  .ContinueWith(t => Console.WriteLine("Loggr post failed: {0}", t.Exception.GetBaseException().Message), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
