/*
 * Holds a confirmation message and a deferred action that Execute runs once the confirmation is
 * accepted. Each message constructor stores only one of the two delegates, and the empty
 * constructor stores neither, so Execute then does nothing.
 */
using System;

namespace Talsara.UI.Events
{
    public class ConfirmationEventArgs : System.EventArgs
    {
        #region Fields

        private readonly Action action;
        private readonly Action<Object> actionWithArgument;

        #endregion Fields

        #region Constructors

        public ConfirmationEventArgs()
        {
        }

        public ConfirmationEventArgs(string message, Action<Object> action)
        {
            Message = message;
            actionWithArgument = action;
        }

        public ConfirmationEventArgs(string message, Action action)
        {
            Message = message;
            this.action = action;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Read only when Execute runs, so set it beforehand; only the delegate that takes an
        /// argument receives it.
        /// </summary>
        public object ActionParameter { get; set; }

        /// <summary>
        /// Execute does not read this flag.
        /// </summary>
        public bool Canceled { get; set; }

        public string Message { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Execute this as a confirmation.
        /// </summary>
        public void Execute()
        {
            // Execute with parameter if present.
            if (actionWithArgument != null)
            {
                actionWithArgument(ActionParameter);
            }
            // Do the default action if not null.
            if (action != null)
            {
                action();
            }
        }

        #endregion Methods
    }
}
