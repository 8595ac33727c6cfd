#region Namespace Imports

using Talsara.UI;

using System;
using System.Linq;

#endregion Namespace Imports

namespace Lie.Client.Domain.Base
{
    public abstract class ObservableObjectWithDocumentUpdates : ObservableObjectExtended, INotifyDocumentChanged
    {
        private EventHandler documentUpdateRequired;

        /// <summary>
        /// Occurs when a modification has been made on the data that require a document update.
        /// </summary>
        public event EventHandler DocumentUpdateRequired
        {
            // The add accessor ignores a handler already in the invocation list, so subscribing
            // twice still gives one call per update. Remove takes it out once.
            add
            {
                if (documentUpdateRequired == null || !documentUpdateRequired.GetInvocationList().Contains(value))
                {
                    documentUpdateRequired += value;
                }
            }
            remove
            {
                documentUpdateRequired -= value;
            }
        }

        /// <summary>
        /// Called when a document update is required.
        /// </summary>
        protected void OnDocumentUpdateRequired()
        {
            // The event is raised synchronously on the calling thread, which can be a worker
            // thread during the Excel import.
            if (documentUpdateRequired != null)
            {
                documentUpdateRequired(this, System.EventArgs.Empty);
            }
        }
    }
}
