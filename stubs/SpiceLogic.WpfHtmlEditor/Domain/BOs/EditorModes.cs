// Stand-in for SpiceLogic's EditorModes: whether the editor's markup may be edited.
namespace SpiceLogic.HtmlEditorControl.Domain.BOs
{
    public enum EditorModes
    {
        Markup,

        MarkupReadOnly
    }
}
