/*
 * Exposes the contact editor's bindable settings as WPF dependency properties, so that
 * ContactEditorDialog can bind the logo command, the request comment, the message and the mode
 * into the XAML-defined control.
 */
using System.Windows;
using System.Windows.Input;

namespace Lie.Client.Dialogs.Editors
{
    /// <summary>
    /// The editor ContactEditorDialog shows: the contact (its DataContext), a comment for the
    /// request, a command to change the logo, and its mode with a message.
    /// </summary>
    public partial class ContactEditor
    {
        /// <summary>
        /// Defaults to null, so no logo command is bound until the dialog sets one.
        /// </summary>
        public static readonly DependencyProperty ChangeLogoCommandProperty = DependencyProperty.Register(nameof(ChangeLogoCommand), typeof(ICommand), typeof(ContactEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register(nameof(Comment), typeof(string), typeof(ContactEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(ContactEditor), new PropertyMetadata(null));

        /// <summary>
        /// The only property with a non-null default: without a binding, the editor runs in
        /// ContactEditorMode.Edit.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(ContactEditorMode), typeof(ContactEditor), new PropertyMetadata(ContactEditorMode.Edit));

        public ContactEditor()
        {
            // Loads the XAML half of this partial class; named elements and bindings exist only
            // after this call.
            InitializeComponent();
        }

        public ICommand ChangeLogoCommand
        {
            get { return (ICommand)GetValue(ChangeLogoCommandProperty); }
            set { SetValue(ChangeLogoCommandProperty, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public ContactEditorMode Mode
        {
            get { return (ContactEditorMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }
    }
}
