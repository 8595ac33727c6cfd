using System.Windows;
using System.Windows.Controls;

namespace Talsara.Wpf.Controls
{
    /// <summary>
    /// Flat button, usually holding a Path as its content, that toggles IsSelected with each click
    /// after its Click handlers have run.
    /// </summary>
    public class PathButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(PathButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static PathButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PathButton), new FrameworkPropertyMetadata(typeof(PathButton)));
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsSelected = !IsSelected;
        }
    }
}
