/*
 * Provides a one-argument shortcut for writing an event stream to a flat file through
 * FileTextFormatter.
 */
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;
using Shared.Logging.Formatter;

namespace Shared.Logging.Extensions
{   
    public static class RollingFlatFileSinkExtensions
    {
        public static SinkSubscription<RollingFlatFileSink> LogToRollingFlatFile(this System.IObservable<Microsoft.Practices.EnterpriseLibrary.SemanticLogging.EventEntry> eventStream, string fileName)
        {
            // The arguments are, in order: roll size 0, the timestamp pattern used for archived
            // names, overwrite when the target exists, no roll interval, the file formatter, 10
            // archived files, and asynchronous writing.
            return eventStream.LogToRollingFlatFile(fileName, 0, "yyyy-MM-dd_HH-mm", RollFileExistsBehavior.Overwrite, RollInterval.None, new FileTextFormatter(), 10, true);
        }
    }
}
