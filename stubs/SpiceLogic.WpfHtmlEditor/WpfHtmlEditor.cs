// Stand-in for SpiceLogic's WpfHtmlEditor: a plain WPF control that holds the body HTML and edits its markup in a text box, with services for selection, caret, formatting state, paste and the toolbar's formatting buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SpiceLogic.HtmlEditorControl.Domain.BOs;
using SpiceLogic.HtmlEditorControl.Domain.Services;

namespace SpiceLogic.WpfHtmlEditor
{
    public class WpfHtmlEditor : UserControl
    {
        public static readonly DependencyProperty BodyHtmlProperty = DependencyProperty.Register(nameof(BodyHtml), typeof(string), typeof(WpfHtmlEditor),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBodyHtmlChanged));

        private readonly TextBox markupBox;
        private readonly TextBlock footer;
        private EditorModes editorMode;

        public WpfHtmlEditor()
        {
            markupBox = new TextBox
            {
                AcceptsReturn = true,
                AcceptsTab = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                FontFamily = new FontFamily("Consolas, Courier New")
            };
            markupBox.TextChanged += OnMarkupChanged;
            markupBox.SelectionChanged += (sender, e) => SelectionChanged?.Invoke(this, e);

            footer = new TextBlock { Margin = new Thickness(2) };
            var panel = new DockPanel();
            DockPanel.SetDock(footer, Dock.Bottom);
            panel.Children.Add(footer);
            panel.Children.Add(markupBox);
            Content = panel;

            Selection = new SelectionService(markupBox);
            Caret = new CaretService(markupBox);
            StateQuery = new StateQueryService(markupBox);
            Editor = new EditingService(markupBox);
            ToolbarItemOverrider = new ToolbarItemOverrider(markupBox);
            EditorMode = EditorModes.Markup;
        }

        /// <summary>
        /// Raised when the selection or the caret in the markup moves.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;

        /// <summary>
        /// Raised after every change of the markup, typed or set through BodyHtml.
        /// </summary>
        public event EventHandler HtmlChanged;

        public string BodyHtml
        {
            get { return (string)GetValue(BodyHtmlProperty); }
            set { SetValue(BodyHtmlProperty, value); }
        }

        public EditorModes EditorMode
        {
            get { return editorMode; }
            set
            {
                editorMode = value;
                markupBox.IsReadOnly = value == EditorModes.MarkupReadOnly;
                footer.Text = markupBox.IsReadOnly ? "HTML (read-only)" : "HTML";
            }
        }

        /// <summary>
        /// The bar under the markup that names the editor's mode.
        /// </summary>
        public FrameworkElement ToolbarFooter => footer;

        public SelectionService Selection { get; }

        public CaretService Caret { get; }

        public StateQueryService StateQuery { get; }

        public EditingService Editor { get; }

        public ToolbarItemOverrider ToolbarItemOverrider { get; }

        private static void OnBodyHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (WpfHtmlEditor)d;
            var html = (string)e.NewValue ?? string.Empty;
            if (editor.markupBox.Text != html)
            {
                editor.markupBox.Text = html;
            }
        }

        private void OnMarkupChanged(object sender, TextChangedEventArgs e)
        {
            if ((BodyHtml ?? string.Empty) != markupBox.Text)
            {
                SetCurrentValue(BodyHtmlProperty, markupBox.Text);
            }
            HtmlChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
