/*
 * An EventSource named "Talsara.Wpf" that writes error events for drag and drop and for
 * single-instance startup. Each event comes as a pair. The [Event] method takes the error as a
 * string and calls WriteEvent with its ID. The [NonEvent] overload accepts an Exception, formats
 * it with FormatException and calls the string version. Callers reach the single instance through
 * Log.
 */
using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Text;

namespace Talsara.Wpf
{
    /// <summary>
    /// The logger.
    /// </summary>
    [EventSource(Name = "Talsara.Wpf")]
    public class TalsaraWpfEventSource : EventSource
    {
        /// <summary>The log.</summary>
        /// <remarks>
        /// When using static members, the class constructor
        /// is called before any static members are accessed.
        /// Static fields are always inited before any
        /// static methods or properties are accessed,
        /// which solves our problem of needing to enforce
        /// sequencing of static members.
        /// </remarks>
        private static readonly TalsaraWpfEventSource _log = new TalsaraWpfEventSource();

        // Private constructor to prevent instantiation;
        private TalsaraWpfEventSource() { }

        #region Singleton

        /// <summary>The singleton instance.</summary>
        public static TalsaraWpfEventSource Log
        {
            // Returns the one instance created by the static field initializer; the private
            // constructor allows no other.
            get { return _log; }
        }

        #endregion Singleton

        #region Events

        /// <summary>
        /// The ID in the attribute must equal the first WriteEvent argument and be unique within
        /// this source. The IDs used here are 2, 3, 6 and 7.
        /// </summary>
        [Event(2, Message = "Error in OnQueryContinueDragFailed!", Level = EventLevel.Error)]
        public void OnQueryContinueDragFailed(string error)
        {
            WriteEvent(2, error);
        }

        /// <summary>
        /// NonEvent keeps this Exception overload out of the generated manifest, whose payloads
        /// only allow simple types such as strings.
        /// </summary>
        [NonEvent]
        public void OnQueryContinueDragFailed(Exception error)
        {
            OnQueryContinueDragFailed(FormatException(error));
        }

        /// <summary>
        /// Message placeholders index the parameters from zero: {0} is dragSourceName, {1} is
        /// sourcePath and {2} is targetPath. The error text travels only as payload.
        /// </summary>
        [Event(3, Message = "Error while drag the file '{1}' to '{2}' (source was {0})", Level = EventLevel.Error)]
        public void ErrorOnFileDrop(string dragSourceName, string sourcePath, string targetPath, string error)
        {
            WriteEvent(3, dragSourceName, sourcePath, targetPath, error);
        }

        [NonEvent]
        public void ErrorOnFileDrop(string dragSourceName, string sourcePath, string targetPath, Exception error)
        {
            ErrorOnFileDrop(dragSourceName, sourcePath, targetPath, FormatException(error));
        }

        [Event(6, Message = "Failed to create a mutex server.", Level = EventLevel.Error)]
        public void AppMutextFailedToCreateServer(string mutexName, string error)
        {
            // The argument order must match the parameter order of the method, or the payload
            // fields are mislabelled.
            this.WriteEvent(6, mutexName, error);
        }

        [NonEvent]
        public void AppMutextFailedToCreateServer(string mutexName, Exception error)
        {
            this.AppMutextFailedToCreateServer(mutexName, FormatException(error));
        }

        [Event(7, Message = "Failed to open a mutext client.", Level = EventLevel.Error)]
        public void AppMutextFailedToCreateClient(string mutexName, string error)
        {
            this.WriteEvent(7, mutexName, error);
        }

        [NonEvent]
        public void AppMutextFailedToCreateClient(string mutexName, Exception error)
        {
            this.AppMutextFailedToCreateClient(mutexName, FormatException(error));
        }

        #endregion Events

        #region Utils

        /// <summary>
        /// Returns null for a null exception. Otherwise it writes the type, the message and the
        /// stack trace. If the innermost exception differs, its details follow a "== BASE EXCEPTION
        /// ==" marker. Example: a TargetInvocationException wrapping an IOException logs both. Any
        /// exceptions between the outer one and the innermost are not written.
        /// </summary>
        private string FormatException(Exception error)
        {
            if (error == null) return null;

            var errorAsString = new StringBuilder();

            // Invariant culture keeps the header layout the same whatever the current culture.
            errorAsString.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", error.GetType(), error.Message));
            errorAsString.AppendLine(error.StackTrace);

            var exceptionBase = error.GetBaseException();

            if (exceptionBase != error)
            {
                errorAsString.AppendLine("== BASE EXCEPTION ==");
                errorAsString.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", exceptionBase.GetType(), exceptionBase.Message));
                errorAsString.AppendLine(exceptionBase.StackTrace);
            }

            return errorAsString.ToString();
        }

        #endregion Utils
    }
}
