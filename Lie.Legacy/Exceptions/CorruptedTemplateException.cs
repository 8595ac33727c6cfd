using System;

namespace Lie.Legacy.Exceptions
{
    /// <summary>
    /// Raised when the Word template lacks a part the rendering relies on, e.g. an LCA table with
    /// fewer than three columns.
    /// </summary>
    public class CorruptedTemplateException : Exception
    {
        public CorruptedTemplateException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }
}
