// Stand-in for SpiceLogic's caret service: where the caret (the start of the selection) stands in the markup.
using System.Windows.Controls;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    public class CaretService
    {
        private readonly TextBox markupBox;

        internal CaretService(TextBox markupBox)
        {
            this.markupBox = markupBox;
        }

        /// <summary>
        /// The caret's index in the markup (tags counted).
        /// </summary>
        public int GetCaretIndexInHtml()
        {
            return markupBox.SelectionStart;
        }
    }
}
