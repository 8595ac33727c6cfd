/*
 * Data wrapper that can tell listeners the owning document needs updating. It keeps a private
 * handler field behind a custom event so that the same handler is never subscribed twice. Derived
 * classes raise the event through OnDocumentUpdateRequired.
 */
namespace Lie.Client.Domain.Base
{
    using System;
    using System.Linq;

    using Talsara.Validation;
    using Talsara.Wpf;

    public abstract class DocumentNotifyingDataWrapper<T> : DataWrapper<T>, INotifyDocumentChanged
        where T : DataObject, new()
    {
        #region Constructors and Destructors

        /// <summary>
        /// A parameterless construction wraps a fresh T.
        /// </summary>
        protected DocumentNotifyingDataWrapper()
            : this(new T())
        {
        }

        protected DocumentNotifyingDataWrapper(T data)
            : base(data)
        {
        }

        #endregion

        #region Public Events

        public event EventHandler DocumentUpdateRequired
        {
            add
            {
                // Adding a handler already in the invocation list is ignored, so one handler runs
                // at most once per raise.
                if (this.documentUpdateRequired == null || (this.documentUpdateRequired.GetInvocationList().Contains(value) == false))
                {
                    this.documentUpdateRequired += value;
                }
            }

            remove
            {
                this.documentUpdateRequired -= value;
            }
        }

        #endregion

        #region Methods

        protected void OnDocumentUpdateRequired()
        {
            // Does nothing when no handler is attached.
            if (this.documentUpdateRequired == null)
            {
                return;
            }

            this.documentUpdateRequired(this, EventArgs.Empty);
        }

        #endregion

        #region Fields

        private EventHandler documentUpdateRequired;

        #endregion
    }
}
