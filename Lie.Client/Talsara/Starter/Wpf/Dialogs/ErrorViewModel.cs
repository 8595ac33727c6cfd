/*
 * Builds the content of an error dialog from an exception. The constructor sets the caller's
 * title, an error icon and an OK-only button set, then calls Describe. Describe replaces both
 * title and text with localized strings for one specific service fault. For any other exception,
 * it leaves the title unchanged and shows the message followed by the stack trace.
 */
using System;
using System.ServiceModel;
using System.Text;
using Talsara.Localization;
using Talsara.UI;
using VeldaZo.Exceptions;
using Lie.Client;

namespace Talsara.Starter.Wpf.Dialogs
{
    /// <summary>
    /// Diese Klasse dient als ViewModel für den <see cref="ErrorView"/>-Dialog.
    /// </summary>
    public sealed class ErrorViewModel : StandardDialogViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ErrorViewModel"/> Klasse.
        /// </summary>
        /// <param name="title">Der Title.</param>
        /// <param name="exception">Die Exception.</param>
        public ErrorViewModel(string title, Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            Title = title;
            Icon = DialogIcon.Error;
            // This replaces the Yes/No/Cancel combination set by the base constructor.
            DialogOptions = DialogOptions.Ok;
            Exception = exception;
            // Describe must run after Title is assigned so that the client-version case can
            // overwrite it.
            Describe(exception);
        }

        /// <summary>
        /// Gets or sets the Exception.
        /// </summary>
        public Exception Exception { get; set; }

        private void Describe(Exception exception)
        {
            // The as-cast yields null for every other exception type, so the null-conditional
            // check sends those exceptions to the else branch.
            var fault = exception as FaultException<EcoEpdFault>;
            if (fault?.Detail != null && fault.Detail.ExceptionType == "InvalidClientVersionException")
            {
                Title = LocalizationHelper.GetLocalizedString(() => Resources.ErrorMessageOldClientTitle);
                Text = LocalizationHelper.GetLocalizedString(() => Resources.ErrorMessageOldClientVersion);
            }
            else
            {
                var builder = new StringBuilder();
                builder.AppendLine(exception.Message);
                // Together with the next line, this leaves two blank lines between the message and
                // the stack trace heading.
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine("StackTrace:");
                // For an exception that was never thrown, StackTrace is null, and this appends
                // only a line break.
                builder.AppendLine(exception.StackTrace);
                Text = builder.ToString();
            }
        }
    }
}
