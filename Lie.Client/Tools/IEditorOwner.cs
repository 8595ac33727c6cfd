
/*
 * Declares one member, ReleaseEditor, for types that own an editor.
 */
namespace Lie.Client.Tools
{
    public interface IEditorOwner
    {
        void ReleaseEditor();
    }
}
