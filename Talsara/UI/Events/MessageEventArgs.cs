using System;

namespace Talsara.UI.Events
{
    /// <summary>
    /// Event args with a message.
    /// </summary>
    public class MessageEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates a new message event args.
        /// </summary>
        public MessageEventArgs(String message, Object tag = null)
        {
            // The message may be null; it is not checked.
            Message = message;
            // The tag is optional and identifies the message; it defaults to null.
            Tag = tag;
        }
        /// <summary>
        /// The message text.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// An optional identifier associated with the message.
        /// </summary>
        public Object Tag { get; set; }

    }
}
