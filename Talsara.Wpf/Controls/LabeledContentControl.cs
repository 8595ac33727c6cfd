/*
 * Holds a header, its alignment and the spacing beside the content as dependency properties for
 * the control's default style to lay out. The class itself reads none of them. The ContentProperty
 * attribute turns child elements written in XAML into its Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Talsara.Wpf.Controls {
    [ContentProperty("Content")] public class LabeledContentControl : UserControl {
        /// <summary>
        /// Header takes any object, so it can be text or an element. Its default is null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(LabeledContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The vertical header alignment defaults to Top, and the horizontal one below defaults to
        /// Left.
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty = DependencyProperty.Register(
            "VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(LabeledContentControl),
            new PropertyMetadata(VerticalAlignment.Top));

        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty = DependencyProperty.Register(
            "HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(LabeledContentControl),
            new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// A GridLength lets the gap use pixel, Auto or star sizing. The default GridLength(10.0)
        /// is 10 pixels.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register("Spacing",
            typeof(GridLength), typeof(LabeledContentControl), new PropertyMetadata(new GridLength(10.0)));

        static LabeledContentControl() {
            // The header layout comes from the default style in Themes/Generic.xaml.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabeledContentControl), new FrameworkPropertyMetadata(typeof(LabeledContentControl)));
        }

        /// <summary>
        /// These CLR wrappers only call GetValue and SetValue. Bindings and styles set the
        /// dependency property directly and bypass them, so logic added here would not run for
        /// those.
        /// </summary>
        public GridLength Spacing {
            get {
                return (GridLength)GetValue(SpacingProperty);
            }
            set {
                SetValue(SpacingProperty, value);
            }
        }

        public object Header {
            get {
                return GetValue(HeaderProperty);
            }
            set {
                SetValue(HeaderProperty, value);
            }
        }

        public HorizontalAlignment HorizontalHeaderAlignment {
            get {
                return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty);
            }
            set {
                SetValue(HorizontalHeaderAlignmentProperty, value);
            }
        }

        public VerticalAlignment VerticalHeaderAlignment {
            get {
                return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty);
            }
            set {
                SetValue(VerticalHeaderAlignmentProperty, value);
            }
        }
    }
}
