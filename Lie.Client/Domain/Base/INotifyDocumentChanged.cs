/*
 * Declares a single plain EventHandler event signalling that a document update is required.
 */
using System;

namespace Lie.Client.Domain.Base
{
    public interface INotifyDocumentChanged
    {
        event EventHandler DocumentUpdateRequired;
    }
}
