namespace Talsara.Wpf.Behaviors
{
    /// <summary>
    /// Tells markup whether it runs inside the started application or only in a designer. The
    /// application sets IsApplicationRunning at start-up, before any localized markup is loaded.
    /// </summary>
    public static class DesignModeTool
    {
        public static bool IsApplicationRunning { get; set; }
    }
}
