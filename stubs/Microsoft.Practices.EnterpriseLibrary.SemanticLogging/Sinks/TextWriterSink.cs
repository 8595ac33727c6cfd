// Stand-in for Enterprise Library Semantic Logging's sinks: each entry is formatted by the given formatter and written out.
using System;
using System.IO;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public enum RollFileExistsBehavior
    {
        Overwrite,
        Increment
    }

    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight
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
    public class RollingFlatFileSink : IObserver<EventEntry>, IDisposable
    {
        private readonly object sync = new object();
        private readonly IEventTextFormatter formatter;

        public RollingFlatFileSink(string fileName, IEventTextFormatter formatter)
        {
            FileName = Path.GetFullPath(fileName);
            this.formatter = formatter;
            string folder = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public string FileName { get; private set; }

        public void OnNext(EventEntry value)
        {
            string text = ConsoleSink.Format(formatter, value);
            lock (sync)
            {
                File.AppendAllText(FileName, text, Encoding.UTF8);
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public void Dispose()
        {
        }
    }
}
