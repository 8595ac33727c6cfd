/*
 * Exception carrying a message and optional inner exception for corrupted documents.
 */
using System;

namespace Lie.Client.Exceptions
{
    public class DocumentCorruptedException : Exception
    {
        public DocumentCorruptedException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }
}
