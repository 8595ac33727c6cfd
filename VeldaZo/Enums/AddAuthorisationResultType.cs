/*
 * Outcomes of adding an authorisation; referencing None by name fails compilation.
 */
using System;

namespace VeldaZo.Enums
{
    public enum AddAuthorisationResultType
    {
        [Obsolete("Default deserialization value, do not use", true)]
        None = 0,
        Success,
        UserAlreadyAssigned,
    }
}
