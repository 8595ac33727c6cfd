// Stand-in for Enterprise Library Semantic Logging's ConsoleLog and RollingFlatFileLog: subscribe a sink to an event stream.
using System;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public static class ConsoleLog
    {
        public static SinkSubscription<ConsoleSink> LogToConsole(this IObservable<EventEntry> eventStream, IEventTextFormatter formatter)
        {
            var sink = new ConsoleSink(formatter);
            return new SinkSubscription<ConsoleSink>(eventStream.Subscribe(sink), sink);
        }
    }

    public static class RollingFlatFileLog
    {
        public static SinkSubscription<RollingFlatFileSink> LogToRollingFlatFile(this IObservable<EventEntry> eventStream, string fileName,
            int rollSizeKB, string timestampPattern, RollFileExistsBehavior rollFileExistsBehavior, RollInterval rollInterval,
            IEventTextFormatter formatter, int maxArchivedFiles, bool isAsync)
        {
            // Roll size, timestamp pattern, roll behavior, interval, archive limit and isAsync are
            // all ignored here, whereas the library's sink rolls and archives files by them.
            var sink = new RollingFlatFileSink(fileName, formatter);
            return new SinkSubscription<RollingFlatFileSink>(eventStream.Subscribe(sink), sink);
        }
    }
}
