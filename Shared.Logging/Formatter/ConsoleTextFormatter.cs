/*
 * Formats an event for console output as an uppercased level, the provider and task name and the
 * message on one header line, followed by the message again and then each payload value on its own
 * line.
 */
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Shared.Logging.Formatter
{
    public class ConsoleTextFormatter : IEventTextFormatter
    {
        public void WriteEvent(EventEntry eventEntry, TextWriter writer)
        {
            var output = new StringBuilder();

            output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}-{2}: {3}",
                eventEntry.Schema.Level.ToString().ToUpper(), eventEntry.Schema.ProviderName,
                eventEntry.Schema.TaskName, eventEntry.FormattedMessage));

            // The formatted message is written a second time here on its own line, after already
            // appearing at the end of the header.
            output.AppendLine(eventEntry.FormattedMessage);

            foreach (var p in eventEntry.Payload)
            {
                output.AppendLine(p.ToString());
            }

            writer.Write(output.ToString());
        }
    }
}
