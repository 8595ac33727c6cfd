/*
 * Adds typed From and To values and a setter callback to the frame-driven base. A subclass only
 * supplies the interpolation in GetValueOnTime. Each frame, PerformNextOnTarget turns elapsed time
 * into a normalized and eased fraction, interpolates, pushes the result to UpdateTargetAction, and
 * fires CompletedCallback once the duration has passed. Reset clears the values and the setter, so
 * a disposed animation no longer writes to its target.
 */
#region Using

using System;
using System.Diagnostics;
using System.Windows.Media.Animation;

#endregion



namespace Talsara.Animations.Animations
{
    public abstract class CompositionTargetRenderingAnimationBase<T> : CompositionTargetRenderingAnimationBase
    {
        #region Protected Methods

        /// <summary>
        /// Receives the fraction after clamping and easing: 0 gives From and 1 gives To.
        /// </summary>
        protected abstract T GetValueOnTime(T from, T to, double normalizedTime);

        #region CTOR
        protected CompositionTargetRenderingAnimationBase()
        { 
        }

        /// <summary>
        /// Marks the animation as not ended. The other constructors add either an absolute start
        /// time or a start offset.
        /// </summary>
        protected CompositionTargetRenderingAnimationBase(Action<T> oUpdateTargetAction, T oFrom, T oTo,
                                                          TimeSpan oDuration, IEasingFunction easingFunction = null)
        {
            UpdateTargetAction = oUpdateTargetAction;

            From = oFrom;
            To = oTo;
            Duration = oDuration;
            EasingFunction = easingFunction;
            IsEnded = false;
        }

        protected CompositionTargetRenderingAnimationBase(Action<T> oUpdateTargetAction, DateTime oStartAt, T oFrom, T oTo,
                                                          TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : this(oUpdateTargetAction, oFrom, oTo, oDuration, oEasingFunction)
        {
            StartAt = oStartAt;
        }

        protected CompositionTargetRenderingAnimationBase(Action<T> oUpdateTargetAction, TimeSpan oStartOffset, T oFrom,
                                                          T oTo, TimeSpan oDuration, IEasingFunction oEasingFunction = null)
            : this(oUpdateTargetAction, oFrom, oTo, oDuration, oEasingFunction)
        {
            StartOffset = oStartOffset;
        }
        #endregion
        #endregion

        #region Public Properties

        public T From { get; internal set; }

        public T To { get; internal set; }

        
        public Action<T> UpdateTargetAction { get; private set; }

        #endregion
        #region Public Methods

        /// <summary>
        /// Reinitialises every timing value, endpoint and callback, sets IsRunning, and clears
        /// skipToFill and IsEnded.
        /// </summary>
        public void Begin(DateTime oRenderingTime, T oFrom, T oTo, TimeSpan oDuration,
                          EasingFunctionBase oEasingFunction, Action oAbortCallback, Action oCompletedCallback)
        {
            StartAt = oRenderingTime;
            StartOffset = TimeSpan.Zero;
            From = oFrom;
            To = oTo;
            Duration = oDuration;
            EasingFunction = oEasingFunction;
            AbortCallback = oAbortCallback;
            CompletedCallback = oCompletedCallback;
            IsRunning = true;
            skipToFill = false;
            IsEnded = false;
        }


        /// <summary>
        /// Hands this animation to CompositionTargetRenderingStoryboard.Start with no extra
        /// callbacks.
        /// </summary>
        public override void Begin()
        {
            CompositionTargetRenderingStoryboard.Start(this, null, null);
        }

        /// <summary>
        /// Performs the next calculation step for the current animation target. To be called in each Layout Update cycle.
        /// </summary>
        /// <param name="renderingTime">The current rendering time.</param>
        /// <param name="completed">Set to true when the duration has been elapsed.</param>
        private T PerformNext(DateTime renderingTime, ref bool completed)
        {
            // StartAt must be set, either by a constructor, by Begin, or directly.
            Debug.Assert(StartAt != null);
            //Get elapsed milliseconds
            var totalmilliseconds = renderingTime.Subtract(StartAt.Value).TotalMilliseconds;
            //Calculate normal time
            var normalizedTime = totalmilliseconds / Duration.TotalMilliseconds;

            // Skipping forces the final time and bypasses easing, so the value is exactly To and
            // completion is reported.
            if (skipToFill)
            {
                totalmilliseconds = Duration.TotalMilliseconds;
                normalizedTime = 1d;
            }
            else
            {

                // The fraction is clamped before easing. Completion is judged on the raw elapsed
                // milliseconds, not on the eased value. For a 200 ms duration, a frame 50 ms after
                // StartAt gives 0.25, while 250 ms gives 1 and completes.
                if (normalizedTime > 1d)
                    normalizedTime = 1d;
                //if an easing function is set, apply it to get the calculation normal time
                if (EasingFunction != null) normalizedTime = EasingFunction.Ease(normalizedTime);
            }

            //Get next Value on time
            var value = GetValueOnTime(From, To, normalizedTime);

            //Check if the duration has been elapsed
            if (totalmilliseconds >= Duration.TotalMilliseconds)
                completed = true;

            return value;
        }


        /// <summary>
        /// Does nothing when no setter is attached, as after Reset.
        /// </summary>
        public override void PerformNextOnTarget(DateTime renderingTime)
        {

            if (UpdateTargetAction != null)
            {
                var iCompleted = false;
                UpdateTargetAction(PerformNext(renderingTime, ref iCompleted));
                if(iCompleted)
                {
                    // The callback is read before IsEnded is set and then invoked. Completion does
                    // not stop later frames by itself.
                    var oldCompletedCallback = CompletedCallback;
                    IsEnded = true;
                    if (oldCompletedCallback != null)
                        oldCompletedCallback();
                }
            }
        }

        /// <summary>
        /// Clears the endpoints and the setter after the base reset.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            From = default(T);
            To = default(T);
            UpdateTargetAction = null;
        }
        #endregion
    }
}
