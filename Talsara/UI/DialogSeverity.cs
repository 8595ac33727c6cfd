namespace Talsara.UI
{
    /// <summary>
    /// Describes the severity of a dialog
    /// </summary>
    public enum DialogSeverity
    {
        /// <summary>
        /// Zero, so an unset DialogSeverity reads as None.
        /// </summary>
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
