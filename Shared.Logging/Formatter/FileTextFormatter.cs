/*
 * Formats each event as a block framed by rows of '#'. The block holds a header line with the
 * timestamp, level, task, id and message, then the non-blank payload values indented under
 * "Payload:". Every line after the first gets a "# " prefix.
 */
using System.Linq;
using System.Text;
using System.IO;

namespace Shared.Logging.Formatter
{
    public class FileTextFormatter : Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters.IEventTextFormatter
    {
        /// <summary>
        /// Writes an event to a given <see cref="TextWriter"/>.
        /// </summary>
        /// <param name="eventEntry">The event data.</param>
        /// <param name="writer">The text writer to write the output into.</param>
        public void WriteEvent(Microsoft.Practices.EnterpriseLibrary.SemanticLogging.EventEntry eventEntry, TextWriter writer)
        {
            var output = new StringBuilder();

            output.AppendLine("#####################################################################################################################################");
            output.AppendLine(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0} - {1} - Event: {2} (Id: {3}) - {4}",
                eventEntry.GetFormattedTimestamp("yyyy-MM-dd HH:mm:ss"),
                eventEntry.Schema.Level,
                eventEntry.Schema.TaskName,
                eventEntry.EventId,
                eventEntry.FormattedMessage));

            if (eventEntry.Payload.Any())
            {
                var identifier = new StringBuilder();
                foreach (var p in eventEntry.Payload)
                {
                    var line = p.ToString();
                    // Payload values that are empty or whitespace after ToString are dropped. If
                    // none remain, the "Payload:" section is left out entirely.
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        identifier.AppendLine(line);
                    }
                }
                if (identifier.Length > 0)
                {
                    output.Append("Payload:\r\n\t");
                    // Each payload line already ends in "\r\n". Tab-indenting after every break
                    // and then trimming turns "a\r\nb\r\n" into "a\r\n\tb", so no empty tabbed
                    // line is left at the end.
                    var Payload = identifier.ToString().Replace("\r\n", "\r\n\t");
                    Payload = Payload.TrimEnd();
                    output.AppendLine(Payload);
                }
            }

            // Prefixes every line after the first with "# ". This also applies inside multi-line
            // messages and payload text, so the whole block stays marked.
            var toWrite = output.ToString().Replace("\r\n", "\r\n# ");
            toWrite = toWrite.TrimEnd();
            // The trim removes the trailing space of the last "# " prefix and leaves a lone "#".
            // This closing row of '#' joins it to form the final line of the block.
            toWrite += "####################################################################################################################################\r\n";
            writer.WriteLineAsync(toWrite);
        }
    }
}
