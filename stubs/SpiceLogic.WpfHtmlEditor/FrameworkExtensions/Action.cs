// Stand-in for SpiceLogic's FrameworkExtensions.Action: a parameterless callback, e.g. for Dispatcher.BeginInvoke.
namespace SpiceLogic.HtmlEditorControl.FrameworkExtensions
{
    public delegate void Action();
}
