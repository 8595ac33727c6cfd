/*
 * Supplies a WPF object animation that sets a bool property to its fixed To value, ignoring
 * origin, destination and clock progress, so it acts as a discrete set rather than an
 * interpolation.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Talsara.Wpf.Animation
{
    public class BooleanAnimation : ObjectAnimationBase
    {
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To",
            typeof(bool),
            typeof(BooleanAnimation),
            new UIPropertyMetadata(false));

        public bool To
        {
            get { return (bool) GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override object GetCurrentValueCore(object oDefaultOriginValue, object oDefaultDestinationValue, AnimationClock oAnimationClock)
        {
            return this.To;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this concrete type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BooleanAnimation();
        }
    }
}
