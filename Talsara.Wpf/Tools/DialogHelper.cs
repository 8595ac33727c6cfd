using System.Linq;
using Microsoft.Win32;
using Talsara.Wpf.Extensions;

namespace Talsara.Wpf.Tools
{
    /// <summary>
    /// File dialogs that may be called from any thread; they are shown on the UI thread.
    /// Extensions are given without dots and joined by '|', e.g. "txt|doc".
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// The chosen file, or null when the dialog was cancelled.
        /// </summary>
        public static string GetOpenFilename(string extensions)
        {
            return DispatcherExtensions.DispatcherInvoke(() => ShowDialog(new OpenFileDialog { Filter = CreateFilter(extensions) }));
        }

        /// <summary>
        /// The chosen file, or null when the dialog was cancelled; the first extension is added
        /// when the name has none.
        /// </summary>
        public static string GetSaveFilename(string extensions)
        {
            return DispatcherExtensions.DispatcherInvoke(() => ShowDialog(new SaveFileDialog
            {
                Filter = CreateFilter(extensions),
                DefaultExt = extensions.Split('|').First(),
                AddExtension = true
            }));
        }

        private static string CreateFilter(string extensions)
        {
            // "txt|doc" becomes "*.txt;*.doc|*.txt;*.doc": one filter entry showing its patterns.
            var patterns = string.Join(";", extensions.Split('|').Select(e => "*." + e));
            return patterns + "|" + patterns;
        }

        private static string ShowDialog(FileDialog dialog)
        {
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
