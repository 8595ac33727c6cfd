// Stand-in for SpiceLogic's editing service: pastes the clipboard's text into the markup at the selection.
using System.Windows.Controls;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    public class EditingService
    {
        private readonly TextBox markupBox;

        internal EditingService(TextBox markupBox)
        {
            this.markupBox = markupBox;
        }

        public void Paste()
        {
            markupBox.Paste();
        }
    }
}
