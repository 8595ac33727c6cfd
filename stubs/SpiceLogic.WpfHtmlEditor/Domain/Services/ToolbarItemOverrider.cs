// Stand-in for SpiceLogic's ToolbarItemOverrider: the formatting buttons' actions, each wrapping the selected markup in its element or unwrapping it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace SpiceLogic.HtmlEditorControl.Domain.Services
{
    public class ToolbarItemOverrider
    {
        private readonly TextBox markupBox;

        internal ToolbarItemOverrider(TextBox markupBox)
        {
            this.markupBox = markupBox;
        }

        public void OnBoldButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<b>", "</b>");
        }

        public void OnItalicButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<i>", "</i>");
        }

        public void OnUnderlineButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<u>", "</u>");
        }

        public void OnUnOrderedListButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<ul><li>", "</li></ul>");
        }

        public void OnSuperScriptButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<sup>", "</sup>");
        }

        public void OnSubscriptButtonClicked(object sender, RoutedEventArgs e)
        {
            Toggle("<sub>", "</sub>");
        }

        /// <summary>
        /// Removes the element when it directly encloses the selection (tags inside or just outside it), else wraps the
        /// selection in it. The selection stays on the same text. Nothing changes in read-only mode.
        /// </summary>
        private void Toggle(string open, string close)
        {
            if (markupBox.IsReadOnly)
            {
                return;
            }

            var text = markupBox.Text;
            var start = markupBox.SelectionStart;
            var length = markupBox.SelectionLength;
            var end = start + length;
            var selected = markupBox.SelectedText;

            bool enclosedOutside = start >= open.Length && end + close.Length <= text.Length
                                   && string.Compare(text, start - open.Length, open, 0, open.Length, StringComparison.OrdinalIgnoreCase) == 0
                                   && string.Compare(text, end, close, 0, close.Length, StringComparison.OrdinalIgnoreCase) == 0;
            bool enclosedInside = selected.Length >= open.Length + close.Length
                                  && selected.StartsWith(open, StringComparison.OrdinalIgnoreCase)
                                  && selected.EndsWith(close, StringComparison.OrdinalIgnoreCase);

            if (enclosedOutside)
            {
                markupBox.Select(start - open.Length, length + open.Length + close.Length);
                markupBox.SelectedText = selected;
                markupBox.Select(start - open.Length, length);
            }
            else if (enclosedInside)
            {
                var inner = selected.Substring(open.Length, selected.Length - open.Length - close.Length);
                markupBox.SelectedText = inner;
                markupBox.Select(start, inner.Length);
            }
            else
            {
                markupBox.SelectedText = open + selected + close;
                markupBox.Select(start + open.Length, length);
            }
        }
    }
}
