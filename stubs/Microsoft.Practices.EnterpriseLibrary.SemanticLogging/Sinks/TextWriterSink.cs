// Stand-in for Enterprise Library Semantic Logging's sinks: each entry is formatted by the given formatter and written out.
using System;
using System.IO;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public enum RollFileExistsBehavior
    {
        Overwrite
    }

    public enum RollInterval
    {
        None
    }

    public class ConsoleSink : IObserver<EventEntry>
    {
        private readonly IEventTextFormatter formatter;

        public ConsoleSink(IEventTextFormatter formatter)
        {
            this.formatter = formatter;
        }

        public void OnNext(EventEntry value)
        {
            Console.Out.Write(Format(formatter, value));
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        // The entry is formatted into memory first, so a formatter's unawaited async write has completed.
        internal static string Format(IEventTextFormatter formatter, EventEntry entry)
        {
            using (var writer = new StringWriter())
            {
                formatter.WriteEvent(entry, writer);
                return writer.ToString();
            }
        }
    }

    /// <summary>
    /// Appends formatted entries to a file. Rolling by size or interval is not done: the only caller asks for neither.
    /// </summary>
    public class RollingFlatFileSink : IObserver<EventEntry>
    {
        private readonly object sync = new object();
        private readonly IEventTextFormatter formatter;
        private readonly string fileName;

        public RollingFlatFileSink(string fileName, IEventTextFormatter formatter)
        {
            this.fileName = Path.GetFullPath(fileName);
            this.formatter = formatter;
            string folder = Path.GetDirectoryName(this.fileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public void OnNext(EventEntry value)
        {
            string text = ConsoleSink.Format(formatter, value);
            lock (sync)
            {
                File.AppendAllText(fileName, text, Encoding.UTF8);
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
