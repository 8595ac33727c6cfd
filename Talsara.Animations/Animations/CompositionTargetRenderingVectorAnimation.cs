/*
 * Linearly tweens a Vector for the rendering-driven animation base. It offers only the
 * DateTime-start constructor and the one without a start, which passes a zero TimeSpan offset.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingVectorAnimation : CompositionTargetRenderingAnimationBase<Vector>
    {
        public CompositionTargetRenderingVectorAnimation()
        {
        }

        public CompositionTargetRenderingVectorAnimation(Action<Vector> oUpdateTargetAction, DateTime oStartAt, Vector oFrom, Vector oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingVectorAnimation(Action<Vector> oUpdateTargetAction, Vector oFrom, Vector oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override Vector GetValueOnTime(Vector from, Vector to, double normalizedTime)
        {
            // NaN in either endpoint, or infinity in To, yields To without blending.
            if (double.IsNaN(From.X) || double.IsNaN(From.Y) || double.IsNaN(To.X) || double.IsNaN(To.Y) || double.IsInfinity(To.X) || double.IsInfinity(To.Y)) return To;

            // Over 1 ms this blends with Vector arithmetic, e.g. (0,0) to (10,20) at
            // normalizedTime 0.5 gives (5,10); shorter durations return To.
            if (Duration.TotalMilliseconds > 1)
                // ambas posiçães definidas, interpolar
                return from + (to - from) * normalizedTime;
            return To;
        }
    }
}
