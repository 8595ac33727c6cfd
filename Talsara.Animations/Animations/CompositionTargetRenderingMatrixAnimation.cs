/*
 * Tweens a Matrix for the rendering-driven animation base by blending each of its six components
 * independently.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingMatrixAnimation : CompositionTargetRenderingAnimationBase<Matrix>
    {
        public CompositionTargetRenderingMatrixAnimation()
        {
        }

        public CompositionTargetRenderingMatrixAnimation(Action<Matrix> oUpdateTargetAction, DateTime oStartAt, Matrix oFrom, Matrix oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingMatrixAnimation(Action<Matrix> oUpdateTargetAction, Matrix oFrom, Matrix oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingMatrixAnimation(Action<Matrix> oUpdateTargetAction, TimeSpan oStartOffset, Matrix oFrom, Matrix oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override Matrix GetValueOnTime(Matrix from, Matrix to, double normalizedTime)
        {
            // Unlike its sibling types, this has no Duration or NaN check, so every call
            // interpolates. Each field is to minus from, times normalizedTime, plus from; e.g. M11
            // from 1 to 3 at 0.5 gives 2. Because the blend works per component, a rotation is not
            // kept: identity to a 180-degree rotation (M11 and M22 both -1) at 0.5 gives M11 = M22
            // = 0, which collapses the element.
            return new Matrix(
                (to.M11 - from.M11) * normalizedTime + from.M11,
                (to.M12 - from.M12) * normalizedTime + from.M12,
                (to.M21 - from.M21) * normalizedTime + from.M21,
                (to.M22 - from.M22) * normalizedTime + from.M22,
                (to.OffsetX - from.OffsetX) * normalizedTime + from.OffsetX,
                (to.OffsetY - from.OffsetY) * normalizedTime + from.OffsetY);
        }
    }
}
