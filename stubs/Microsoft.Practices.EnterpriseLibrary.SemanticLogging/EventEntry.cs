// Stand-in for Enterprise Library Semantic Logging's EventEntry and EventSchema: one event as a listener received it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// Holds an event's id, formatted message, a copy of its payload, a timestamp and a schema.
    /// Create builds the message by string.Format of the event's message with its payload and
    /// stamps the entry with the time it arrives.
    /// </summary>
    public class EventSchema
    {
        public EventSchema(string providerName, string taskName, EventLevel level)
        {
            ProviderName = providerName;
            TaskName = taskName;
            Level = level;
        }

        public string ProviderName { get; private set; }

        public string TaskName { get; private set; }

        public EventLevel Level { get; private set; }
    }

    public class EventEntry
    {
        private readonly DateTimeOffset timestamp;

        public EventEntry(int eventId, string formattedMessage, IEnumerable<object> payload, DateTimeOffset timestamp, EventSchema schema)
        {
            EventId = eventId;
            FormattedMessage = formattedMessage;
            Payload = new ReadOnlyCollection<object>((payload ?? Enumerable.Empty<object>()).ToList());
            this.timestamp = timestamp;
            Schema = schema;
        }

        public int EventId { get; private set; }

        public string FormattedMessage { get; private set; }

        public ReadOnlyCollection<object> Payload { get; private set; }

        public EventSchema Schema { get; private set; }

        public string GetFormattedTimestamp(string format)
        {
            return timestamp.ToString(format, CultureInfo.InvariantCulture);
        }

        internal static EventEntry Create(EventWrittenEventArgs e)
        {
            object[] payload = e.Payload == null ? new object[0] : e.Payload.ToArray();
            string message = e.Message == null ? null : string.Format(CultureInfo.InvariantCulture, e.Message, payload);
            return new EventEntry(e.EventId, message, payload, DateTimeOffset.Now,
                new EventSchema(e.EventSource.Name, e.EventName, e.Level));
        }
    }
}
