/*
 * Writes error events from duplex connection callbacks through a single EventSource named
 * "Talsara.Services". Each event has a string overload that writes the event and a [NonEvent]
 * Exception overload that formats the exception and hands the text to the string overload. The
 * formatted text holds the type, message and stack trace, plus those of the innermost exception
 * when it differs. Keywords are bit flags that let listeners select events by transport.
 */
using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Text;

namespace Talsara.Services
{
    [EventSource(Name = "Talsara.Services")]
    public class TalsaraServicesEventSource : EventSource
    {
        #region Singleton

        /// <summary>
        /// The private constructor means Log is the only instance, which keeps the source name from
        /// being registered twice in the process.
        /// </summary>
        private static readonly TalsaraServicesEventSource _log = new  TalsaraServicesEventSource();

        private TalsaraServicesEventSource()
            : base()
        {
        }

        public static TalsaraServicesEventSource Log
        {
            get
            {
                return _log;
            }
        }

        #endregion Singleton

        #region General

        public class Keywords
        {
            /// <summary>
            /// Values are powers of two so they combine with OR, for example MSMQ | NET_TCP = 3.
            /// </summary>
            public const EventKeywords MSMQ = (EventKeywords)1;
            public const EventKeywords NET_TCP = (EventKeywords)2;
            public const EventKeywords NET_TCP_DUPLEX = (EventKeywords)4;
            public const EventKeywords WS_HTTP = (EventKeywords)8;
            public const EventKeywords BASE = (EventKeywords)16;
        }

        #region Errors

        [Event(eventId: 1, Level = EventLevel.Error, Message = "An error occurs inside OnConnectionEstablished.", Keywords = Keywords.NET_TCP_DUPLEX)]
        public void ErrorInOnConnectionEstablished(string error)
        {
            // The ID passed to WriteEvent must match the eventId in the attribute above;
            // EventSource maps events to methods by this number.
            this.WriteEvent(1, new object[] { error });
        }

        /// <summary>
        /// [NonEvent] keeps this overload out of the event manifest, since Exception is not a
        /// supported payload type.
        /// </summary>
        [NonEvent]
        public void ErrorInOnConnectionEstablished(Exception error)
        {
            this.ErrorInOnConnectionEstablished(FormatException(error));
        }

        [Event(eventId: 2, Level = EventLevel.Error, Message = "An error occurs inside OnConnectionLost.", Keywords = Keywords.NET_TCP_DUPLEX)]
        public void ErrorInOnConnectionLost(string error)
        {
            this.WriteEvent(2, new object[] { error });
        }

        [NonEvent]
        public void ErrorInOnConnectionLost(Exception error)
        {
            this.ErrorInOnConnectionLost(FormatException(error));
        }

        private string FormatException(Exception error)
        {
            if (error != null)
            {
                var sb = new StringBuilder();
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", error.GetType(), error.Message));
                sb.AppendLine(error.StackTrace);

                // GetBaseException returns the innermost exception, or the exception itself when
                // it has no inner one, in which case the base section is skipped.
                var baseException = error.GetBaseException();
                if (baseException != error)
                {
                    sb.AppendLine("== BASE EXCEPTION ==");
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", baseException.GetType(), baseException.Message));
                    sb.AppendLine(baseException.StackTrace);
                }

                return sb.ToString();
            }

            // A null exception is logged with a null payload string.
            return null;
        }

        #endregion //Errors

        #endregion General
    }
}
