// Stand-in for SpiceLogic's state query service: which formatting elements enclose the start of the selected text.
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    public class StateQueryService
    {
        private static readonly Regex LeadingTags = new Regex("^(<[^>]*>)*");

        private readonly TextBox markupBox;

        internal StateQueryService(TextBox markupBox)
        {
            this.markupBox = markupBox;
        }

        public bool? IsBold()
        {
            return IsInside("b", "strong");
        }

        public bool? IsItalic()
        {
            return IsInside("i", "em");
        }

        public bool? IsUnderline()
        {
            return IsInside("u");
        }

        public bool? IsSubscript()
        {
            return IsInside("sub");
        }

        public bool? IsSuperscript()
        {
            return IsInside("sup");
        }

        public bool IsUnorderedList()
        {
            return IsInside("ul");
        }

        /// <summary>
        /// Tags at the start of the selection are skipped, so a selection that begins with "&lt;b&gt;" counts as bold.
        /// </summary>
        private bool IsInside(params string[] elements)
        {
            var position = markupBox.SelectionStart + LeadingTags.Match(markupBox.SelectedText).Length;
            return HtmlText.OpenElementsAt(markupBox.Text, position).Any(elements.Contains);
        }
    }
}
