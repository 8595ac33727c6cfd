using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    /// <summary>
    /// Switches a Color from From to To in one step, with no channel blending, using the same
    /// timing base as the other CompositionTargetRendering animations. The constructor without a
    /// start forwards default(TimeSpan) as the offset.
    /// </summary>
    public class CompositionTargetRenderingColorAnimation : CompositionTargetRenderingAnimationBase<Color>
    {
        public CompositionTargetRenderingColorAnimation()
        {
        }

        public CompositionTargetRenderingColorAnimation(Action<Color> oUpdateTargetAction, DateTime oStartAt, Color oFrom, Color oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartAt, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingColorAnimation(Action<Color> oUpdateTargetAction, Color oFrom, Color oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, default(TimeSpan), oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        public CompositionTargetRenderingColorAnimation(Action<Color> oUpdateTargetAction, TimeSpan oStartOffset, Color oFrom, Color oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : base(oUpdateTargetAction, oStartOffset, oFrom, oTo, oDuration, oEasingFunction)
        {
        }

        protected override Color GetValueOnTime(Color from, Color to, double normalizedTime)
        {
            // The from and to parameters are not read; the From and To properties decide. A
            // duration over 1 ms keeps From until normalizedTime reaches 1, so halfway still shows
            // From; shorter durations return To at once.
            if (Duration.TotalMilliseconds > 1 && normalizedTime < 1) return From;
            return To;
        }
    }
}
