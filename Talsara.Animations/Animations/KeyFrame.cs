using System;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    /// <summary>
    /// A value paired with the time offset at which it should be reached, plus an optional easing
    /// for that segment.
    /// </summary>
    public class KeyFrame<T>
    {
        /// <summary>
        /// The easing may be null. It cannot be changed after construction.
        /// </summary>
        public KeyFrame(T value, TimeSpan keyTime, IEasingFunction oEasingFunction = null)
        {
            this.Value = value;
            this.KeyTime = keyTime;
            this.EasingFunction = oEasingFunction;
        }

        /// <summary>The object that this key frame uses as its value.</summary>
        public T Value { get; set; }
        /// <summary>Time that the animation ends</summary>
        public TimeSpan KeyTime { get; set; }

        /// <summary>The easing function that this key frame uses to recalculate itself.</summary>
        public IEasingFunction EasingFunction { get; private set; }
    }
}
