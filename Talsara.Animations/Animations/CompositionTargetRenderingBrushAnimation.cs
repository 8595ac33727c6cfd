using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    /// <summary>
    /// Animates a Brush as a step rather than a blend: the base class asks for a value at each
    /// normalized time, and this type answers with one of the two endpoint brushes. Constructors
    /// differ only in how the start is given: an absolute DateTime, a TimeSpan offset, or none,
    /// which passes a zero offset.
    /// </summary>
    public class CompositionTargetRenderingBrushAnimation : CompositionTargetRenderingAnimationBase<Brush>
    {
        public CompositionTargetRenderingBrushAnimation()
        {
        }

        public CompositionTargetRenderingBrushAnimation(Action<Brush> oUpdateTargetAction, DateTime oStartAt, Brush oFrom, Brush oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingBrushAnimation(Action<Brush> oUpdateTargetAction, Brush oFrom, Brush oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingBrushAnimation(Action<Brush> oUpdateTargetAction, TimeSpan oStartOffset, Brush oFrom, Brush oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override Brush GetValueOnTime(Brush from, Brush to, double normalizedTime)
        {
            // From is held while normalizedTime is below 1, so 0.99 still shows From; at 1, or
            // when Duration is 1 ms or less, To is returned.
            if (Duration.TotalMilliseconds > 1 && normalizedTime < 1) return From;
            return To;
        }
    }
}
