/*
 * Client base class whose overridable failure hook returns the given exception unchanged.
 */
using System;

namespace Talsara.Services
{
    public abstract class ClientBase
    {
        protected virtual Exception OnServiceCallFailed(string serviceEndpoint, Exception exception)
        {
            return exception;
        }
    }
}
