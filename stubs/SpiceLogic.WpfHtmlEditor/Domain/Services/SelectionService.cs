// Stand-in for SpiceLogic's selection service: the editor's selection in plain-text terms.
using System.Windows.Controls;
using SpiceLogic.HtmlEditorControl.Domain.BOs.DTOs;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    public class SelectionService
    {
        private readonly TextBox markupBox;

        internal SelectionService(TextBox markupBox)
        {
            this.markupBox = markupBox;
        }

        /// <summary>
        /// Start and length of the selection, counted in the plain text.
        /// </summary>
        public SelectionInfo GetSelectionInfo()
        {
            var before = markupBox.Text.Substring(0, markupBox.SelectionStart);
            return new SelectionInfo(HtmlText.ToPlainText(before).Length, HtmlText.ToPlainText(markupBox.SelectedText).Length);
        }

        /// <summary>
        /// The selected text without markup.
        /// </summary>
        public string GetSelectedText()
        {
            return HtmlText.ToPlainText(markupBox.SelectedText);
        }
    }
}
