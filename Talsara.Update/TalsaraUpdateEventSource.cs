/*
 * Reports update launch failures as Error-level event 1 through one shared instance reached via
 * Log. The exception overload turns the exception into text first: its type, message and stack
 * trace, plus the same details for the innermost base exception when that differs.
 */
using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Text;

namespace Talsara.Update
{
	[EventSource(Name = "Talsara.Update")]
	public class TalsaraUpdateEventSource : EventSource
	{
		private static readonly TalsaraUpdateEventSource _log = new TalsaraUpdateEventSource();

		private TalsaraUpdateEventSource()
			: base()
		{
		}

		public static TalsaraUpdateEventSource Log
		{
			get { return _log; }
		}

		[Event(1, Message = "Error in StartUpdateSilent!", Level = EventLevel.Error)]
		public void StartUpdateSilentFailed(String error)
		{
			WriteEvent(1, error);
		}

		/// <summary>
		/// NonEvent keeps this overload out of the event manifest, so only the string overload
		/// defines event 1.
		/// </summary>
		[NonEvent]
		public void StartUpdateSilentFailed(Exception error)
		{
			StartUpdateSilentFailed(FormatException(error));
		}

		private String FormatException(Exception error)
		{
			if (error != null)
			{
				StringBuilder fullMessage = new StringBuilder();
				fullMessage.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", error.GetType(), error.Message));
				fullMessage.AppendLine(error.StackTrace);

				Exception baseException = error.GetBaseException();

				// The base exception section is added only for wrapped exceptions, so a single
				// exception is not printed twice.
				if (!object.ReferenceEquals(baseException, error))
				{
					fullMessage.AppendLine("== BASE EXCEPTION ==");
					fullMessage.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", baseException.GetType(), baseException.Message));
					fullMessage.AppendLine(baseException.StackTrace);
				}

				return fullMessage.ToString();
			}
			else
			{
				// A null exception gives a null payload rather than an empty message.
				return null;
			}
		}
	}
}
