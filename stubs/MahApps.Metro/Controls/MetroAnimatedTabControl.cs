// Stand-in for MahApps.Metro's MetroAnimatedTabControl: a TabControl that fades the selected tab's content in.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls
{
    public class MetroAnimatedTabControl : TabControl
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var contentHost = GetTemplateChild("PART_SelectedContentHost") as UIElement;
            contentHost?.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(250)));
        }
    }
}
