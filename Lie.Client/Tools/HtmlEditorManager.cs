using System.Collections.Generic;
using System.Windows.Interactivity;
using Lie.Client.Behaviors;
using SpiceLogic.WpfHtmlEditor;

namespace Lie.Client.Tools
{
    /// <summary>
    /// Keeps one HTML editor per key and hands it to one owner at a time: the editor is costly to
    /// create, so the wrappers showing the same kind of text share it.
    /// </summary>
    public static class HtmlEditorManager
    {
        private static readonly Dictionary<string, WpfHtmlEditor> _editors = new Dictionary<string, WpfHtmlEditor>();

        private static readonly Dictionary<string, IEditorOwner> _owners = new Dictionary<string, IEditorOwner>();

        /// <summary>
        /// Returns the editor for the key, created with its HtmlEditorBehavior on first use. A
        /// previous owner of the editor is asked to release it first.
        /// </summary>
        public static WpfHtmlEditor GetEditor(IEditorOwner owner, string key)
        {
            key = key ?? string.Empty;

            IEditorOwner previousOwner;
            if (_owners.TryGetValue(key, out previousOwner) && !ReferenceEquals(previousOwner, owner))
            {
                previousOwner.ReleaseEditor();
            }
            _owners[key] = owner;

            WpfHtmlEditor editor;
            if (!_editors.TryGetValue(key, out editor))
            {
                editor = new WpfHtmlEditor();
                Interaction.GetBehaviors(editor).Add(new HtmlEditorBehavior());
                _editors.Add(key, editor);
            }

            return editor;
        }
    }
}
