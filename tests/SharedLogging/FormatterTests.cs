/*
 * Checks the logging formatters against a fixed event entry, and the rolling-file sink against a
 * hand-made observable of entries. Entry gives every entry the same id, message, timestamp and
 * schema, and only the payload varies, so the expected text can be written out in full.
 * EntryStream stands in for an event listener. LogToRollingFlatFile subscribes to it and Publish
 * pushes entries to each subscriber. The test reads the file only after the using block has
 * disposed the subscription.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Shared.Logging.Extensions;
using Shared.Logging.Formatter;
using Xunit;

namespace Lie.Tests.SharedLogging
{
    public class FormatterTests
    {
        private static EventEntry Entry(params object[] payload)
        {
            return new EventEntry(3, "Unhandled exception: boom", payload, new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero),
                new EventSchema("Lie.Client", "UnhandledException", EventLevel.Error));
        }

        [Fact]
        public void ConsoleTextFormatterWritesLevelProviderTaskMessageAndPayload()
        {
            var writer = new StringWriter();

            new ConsoleTextFormatter().WriteEvent(Entry("kind", "details"), writer);

            // Splitting with empty entries removed compares the text line by line, whatever blank
            // lines it has: the header, then the message, then each payload item on its own line.
            string[] lines = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "ERROR Lie.Client-UnhandledException: Unhandled exception: boom", "Unhandled exception: boom", "kind", "details" }, lines);
        }

        [Fact]
        public void FileTextFormatterFramesTheEntryAndDropsBlankPayload()
        {
            var writer = new StringWriter();

            // The blank middle item sits between two real ones, and the asserts check only that
            // the real ones appear; a payload made only of a blank item must leave out the Payload
            // heading entirely.
            new FileTextFormatter().WriteEvent(Entry("first", " ", "second"), writer);

            string text = writer.ToString();
            Assert.StartsWith("#####", text);
            Assert.Contains("2026-01-02 03:04:05 - Error - Event: UnhandledException (Id: 3) - Unhandled exception: boom", text);
            Assert.Contains("Payload:", text);
            Assert.Contains("first", text);
            Assert.Contains("second", text);

            var empty = new StringWriter();
            new FileTextFormatter().WriteEvent(Entry(" "), empty);
            Assert.DoesNotContain("Payload:", empty.ToString());
        }
    
        [Fact]
        public void LogToRollingFlatFileWritesEachEntryIntoTheNamedFile()
        {
            // A fresh directory name under the temp path keeps runs apart; the directory is not
            // created here, so the test relies on the sink creating it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "client.log");
            var stream = new EntryStream();

            using (stream.LogToRollingFlatFile(file))
            {
                stream.Publish(Entry("first"));
                stream.Publish(Entry("second"));
            }

            string text = File.ReadAllText(file);
            Assert.Contains("first", text);
            Assert.Contains("second", text);
        }

        private class EntryStream : IObservable<EventEntry>
        {
            /// <summary>
            /// Subscribers are kept in order of subscription; Remove drops only the first match, so
            /// an observer subscribed twice needs two disposals.
            /// </summary>
            private readonly List<IObserver<EventEntry>> observers = new List<IObserver<EventEntry>>();

            public IDisposable Subscribe(IObserver<EventEntry> observer)
            {
                observers.Add(observer);
                return new Subscription(() => observers.Remove(observer));
            }

            public void Publish(EventEntry entry)
            {
                // Publishing is synchronous: every observer's OnNext has returned before Publish
                // does.
                observers.ForEach(o => o.OnNext(entry));
            }
        }

        private class Subscription : IDisposable
        {
            /// <summary>
            /// Each call to Dispose runs this action, which here removes the observer from
            /// EntryStream's list.
            /// </summary>
            private readonly Action dispose;

            public Subscription(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose();
            }
        }
    }
}
