/*
 * Linearly tweens a double between From and To for the rendering-driven animation base, returning
 * one value for each normalized time it is given.
 */
using System;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingDoubleAnimation : CompositionTargetRenderingAnimationBase<double>
    {
        public CompositionTargetRenderingDoubleAnimation()
        {
        }

        public CompositionTargetRenderingDoubleAnimation(Action<double> oUpdateTargetAction, DateTime oStartAt, double oFrom, double oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingDoubleAnimation(Action<double> oUpdateTargetAction, double oFrom, double oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingDoubleAnimation(Action<double> oUpdateTargetAction, TimeSpan oStartOffset, double oFrom, double oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override double GetValueOnTime(double from, double to, double normalizedTime)
        {
            // Any NaN or infinite endpoint property skips interpolation and yields To, even when
            // To is the NaN or infinite one.
            if (double.IsNaN(From) || double.IsNaN(To) || double.IsInfinity(From) || double.IsInfinity(To)) return To;

            // Durations of 1 ms or less return To directly. Otherwise, e.g. 10 to 20 at
            // normalizedTime 0.25 gives 10 + 10 * 0.25 = 12.5.
            if (Duration.TotalMilliseconds > 1)
                // ambas posiçães definidas, interpolar
                return from + (to - from) * normalizedTime;
            return To;
        }
    }
}
