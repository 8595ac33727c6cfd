using System;

namespace Talsara.UI
{
    /// <summary>
    /// Describes the options shown in a dialog
    /// </summary>
    [Flags()]
    public enum DialogOptions
    {
        /// <summary>
        /// Values are powers of two so they can combine, for example Yes | No = 12. No member is
        /// zero.
        /// </summary>
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 8,
        OkCancel = Ok | Cancel,
        YesNo = Yes | No,
        NoYesCommands = No | Yes,
        NoYesCancelCommands = No | Yes | Cancel
    }
}
