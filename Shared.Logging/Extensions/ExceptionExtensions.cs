/*
 * Turns an exception into multi-line text for event payloads: the type and message, then the stack
 * trace, then the same for the innermost exception when there is one.
 */
using System;
using System.Globalization;
using System.Text;

namespace Shared.Logging.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Internal, so the logging methods in this assembly use it to feed their string event
        /// overloads.
        /// </summary>
        internal static string FormatException(this Exception error)
        {
            // A null input gives null rather than an empty string; the callers rely on this when
            // they forward a missing exception.
            if (error == null)
            {
                return null;
            }

            var format = new StringBuilder();

            format.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", error.GetType(), error.Message));

            format.AppendLine(error.StackTrace);

            Exception baseEx = error.GetBaseException();

            // GetBaseException returns the exception itself when there is no inner exception. In
            // that case the base block would only repeat the text, so it is skipped.
            if (ReferenceEquals(baseEx, error))
            {
                return format.ToString();
            }

            format.AppendLine("== BASE EXCEPTION ==");

            format.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", baseEx.GetType(), baseEx.Message));

            format.AppendLine(baseEx.StackTrace);

            return format.ToString();
        }
    }
}
