/*
 * Tweens an AxisAngleRotation3D inside CompositionTargetRenderingAnimationBase by producing a new
 * rotation for each normalized time the base supplies. The constructor without a start passes
 * default(TimeSpan), so it binds to the TimeSpan overload with a zero offset.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingAxisAngleRotation3DAnimation : CompositionTargetRenderingAnimationBase<AxisAngleRotation3D>
    {
        public CompositionTargetRenderingAxisAngleRotation3DAnimation()
        {
        }

        public CompositionTargetRenderingAxisAngleRotation3DAnimation(Action<AxisAngleRotation3D> oUpdateTargetAction, DateTime oStartAt, AxisAngleRotation3D oFrom, AxisAngleRotation3D oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingAxisAngleRotation3DAnimation(Action<AxisAngleRotation3D> oUpdateTargetAction, AxisAngleRotation3D oFrom, AxisAngleRotation3D oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingAxisAngleRotation3DAnimation(Action<AxisAngleRotation3D> oUpdateTargetAction, TimeSpan oStartOffset, AxisAngleRotation3D oFrom, AxisAngleRotation3D oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override AxisAngleRotation3D GetValueOnTime(AxisAngleRotation3D from, AxisAngleRotation3D to, double normalizedTime)
        {
            // A null endpoint makes the result the To property, which may itself be null.
            if (from == null || to == null) return To;

            // Only the angle is blended and the axis of from is kept; e.g. angles 30 and 90 at
            // normalizedTime 0.5 give 30 + 60 * 0.5 = 60. Durations of 1 ms or less jump straight
            // to To.
            if (Duration.TotalMilliseconds > 1)
                // ambas posiciones são definidas, interpolar
                return new AxisAngleRotation3D(from.Axis, from.Angle + (to.Angle - from.Angle) * normalizedTime);
            return To;
        }
    }
}
