/*
 * Control built on BookmarkLinkControl that adds an IsReadOnly dependency property, which defaults
 * to false.
 */
using System.Windows;
using System.Windows.Controls;
using Lie.Client.Controls.Base;
using Lie.Client.Domain;

namespace Lie.Client.Controls
{
    public class StandardTableControl : BookmarkLinkControl
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(StandardTableControl), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
    }
}
