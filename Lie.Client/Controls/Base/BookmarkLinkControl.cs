/*
 * Abstract base for user controls that exposes two dependency properties: a string HtmlEditorKey,
 * null by default, and ShowMetaControl, true by default.
 */
using System.Windows;
using Talsara.Wpf.Controls;

namespace Lie.Client.Controls.Base
{
    public abstract class BookmarkLinkControl : ObservableUserControl
    {
        public static readonly DependencyProperty HtmlEditorKeyProperty = DependencyProperty.Register("HtmlEditorKey",
            typeof(string), typeof(BookmarkLinkControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowMetaControlProperty =
        DependencyProperty.Register("ShowMetaControl", typeof(bool), typeof(BookmarkLinkControl), new PropertyMetadata(true));

        /// <summary>
        /// These are plain CLR wrappers over the registered values, so bindings and styles set them
        /// through the dependency property system.
        /// </summary>
        public string HtmlEditorKey
        {
            get => (string)GetValue(HtmlEditorKeyProperty);
            set => SetValue(HtmlEditorKeyProperty, value);
        }
        public bool ShowMetaControl
        {
            get => (bool)GetValue(ShowMetaControlProperty);
            set => SetValue(ShowMetaControlProperty, value);
        }
    }
}
