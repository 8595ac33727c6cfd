/*
 * Tweens a Rect for the rendering-driven animation base, moving its position and resizing it
 * together from one normalized time.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingRectAnimation : CompositionTargetRenderingAnimationBase<Rect>
    {
        public CompositionTargetRenderingRectAnimation()
        {
        }

        public CompositionTargetRenderingRectAnimation(Action<Rect> oUpdateTargetAction, DateTime oStartAt, Rect oFrom, Rect oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingRectAnimation(Action<Rect> oUpdateTargetAction, Rect oFrom, Rect oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingRectAnimation(Action<Rect> oUpdateTargetAction, TimeSpan oStartOffset, Rect oFrom, Rect oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override Rect GetValueOnTime(Rect from, Rect to, double normalizedTime)
        {
            // Durations of 1 ms or less return To without blending.
            if (Duration.TotalMilliseconds > 1)
            {
                // X, Y, Width and Height are blended separately; e.g. X 0 to 100 and Width 50 to
                // 150 at normalizedTime 0.3 give X 30 and Width 80. The Rect constructor throws on
                // a negative width or height, so endpoints with non-negative sizes keep every step
                // between 0 and 1 valid.
                var x = from.X + (to.X - from.X) * normalizedTime;
                var y = from.Y + (to.Y - from.Y) * normalizedTime;
                var width = from.Width + (to.Width - from.Width) * normalizedTime;
                var height = from.Height + (to.Height - from.Height) * normalizedTime;
                return new Rect(x, y, width, height);
            }
            return To;
        }
    }
}
