/*
 * Animates a Visibility property as a discrete switch between From and To, chosen by the clock's
 * progress and the Type setting. With Type Start the value jumps to To at once; with End it holds
 * From until progress reaches 1.0, then gives To.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Talsara.Wpf.Animation
{
    public class VisibilityAnimation : ObjectAnimationBase
    {
        /// <summary>
        /// Selects when the switch to To happens: at the start of the timeline or only at its end.
        /// </summary>
        public enum AnimationType
        {
            Start, End
        }

        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(nameof(From), typeof(Visibility), typeof(VisibilityAnimation), new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(nameof(To), typeof(Visibility), typeof(VisibilityAnimation), new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(nameof(Type), typeof(AnimationType), typeof(VisibilityAnimation), new UIPropertyMetadata(AnimationType.End));

        public Visibility From
        {
            get { return (Visibility)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public Visibility To
        {
            get { return (Visibility)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public AnimationType Type
        {
            get { return (AnimationType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        protected override object GetCurrentValueCore(object oDefaultOriginValue, object oDefaultDestinationValue, AnimationClock oAnimationClock)
        {
            // When the clock reports no progress, To is returned whatever Type is.
            if (oAnimationClock.CurrentProgress == null)
                return To;

            // Example with Type End: progress 0.5 returns From, while 1.0 returns To.
            if (Type == AnimationType.Start || oAnimationClock.CurrentProgress.Value >= 1.0)
                return To;
            else
                return From;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new VisibilityAnimation();
        }
    }
}
