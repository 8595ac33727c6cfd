/*
 * States of a contact modification request; referencing None by name fails compilation.
 */
using System;

namespace VeldaZo.Enums
{
    public enum ContactModificationRequestState
    {
        [Obsolete("Default deserialization value, do not use", true)]
        None = 0,
        InProcess,
        Accepted,
        Rejected,
    }
}
