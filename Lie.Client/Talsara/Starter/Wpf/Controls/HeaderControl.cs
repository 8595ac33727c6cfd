/*
 * Derives from HeaderedContentControl and adds five dependency properties: a content margin, a
 * flag for the header offset behavior, an animation duration in milliseconds, and X and Y offsets.
 * Each CLR property reads and writes only its registered dependency property. No property has a
 * change callback, coercion or validation, so every value is stored exactly as it is set.
 */
using System.Windows;

namespace Talsara.Starter.Wpf.Controls
{
    /// <summary>
    /// Diese Klasse bildet einen Header mit angehängten Verhalten.
    /// </summary>
    public class HeaderControl : System.Windows.Controls.HeaderedContentControl
    {
        /// <summary>
        /// Gets or sets the ContentMargin.
        /// </summary>
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// The default of default(Thickness) means a zero margin on all four sides.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(HeaderControl), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Gets or sets the IsHeaderOffsetBehaviorEnabled.
        /// </summary>
        public bool IsHeaderOffsetBehaviorEnabled
        {
            get { return (bool)GetValue(IsHeaderOffsetBehaviorEnabledProperty); }
            set { SetValue(IsHeaderOffsetBehaviorEnabledProperty, value); }
        }

        /// <summary>
        /// The offset behavior starts switched off unless a template or caller sets this flag.
        /// </summary>
        public static readonly DependencyProperty IsHeaderOffsetBehaviorEnabledProperty =
            DependencyProperty.Register("IsHeaderOffsetBehaviorEnabled", typeof(bool), typeof(HeaderControl), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the OffsetAnimationTimeInMs.
        /// </summary>
        public double? OffsetAnimationTimeInMs
        {
            // The cast to double? works whether the stored value is the boxed 140.0 default, a
            // boxed double, or null.
            get { return (double?)GetValue(OffsetAnimationTimeInMsProperty); }
            set { SetValue(OffsetAnimationTimeInMsProperty, value); }
        }

        /// <summary>
        /// The default must be written as 140.0 and not 140, because WPF rejects a boxed int as the
        /// default of a double? property when it registers it. Null is an allowed value because the
        /// property type is nullable.
        /// </summary>
        public static readonly DependencyProperty OffsetAnimationTimeInMsProperty =
            DependencyProperty.Register("OffsetAnimationTimeInMs", typeof(double?), typeof(HeaderControl), new PropertyMetadata(140.0));

        /// <summary>
        /// Gets or sets the OffsetX.
        /// </summary>
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }

        /// <summary>
        /// The 0.0 literal keeps the boxed default a double, which the property type requires.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty =
            DependencyProperty.Register("OffsetX", typeof(double), typeof(HeaderControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the OffsetY.
        /// </summary>
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }

        public static readonly DependencyProperty OffsetYProperty =
            DependencyProperty.Register("OffsetY", typeof(double), typeof(HeaderControl), new PropertyMetadata(0.0));
    }
}
