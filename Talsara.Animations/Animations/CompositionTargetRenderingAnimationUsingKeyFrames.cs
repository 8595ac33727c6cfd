/*
 * Plays a value of type T through a list of timed keyframes, one step per rendering tick. Begin
 * records the start time, keyframes and callbacks. Each PerformNext call turns the time elapsed
 * since then into a value by interpolating between the surrounding keyframes, and
 * PerformNextOnTarget hands that value to the Target delegate. Once elapsed time reaches the last
 * keyframe, or SkipToFill was requested, the state is reset and the completion callback fires;
 * Abort resets instead and fires the abort callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;

namespace Talsara.Animations.Animations
{
    public class CompositionTargetRenderingAnimationUsingKeyFrames<T> : ICompositionTargetRenderingAnimation, IDisposable
    {
        /// <summary>
        /// Set by SkipToFill while running; the next PerformNext then returns the last keyframe's
        /// value and completes.
        /// </summary>
        private bool skipToFill;

        public CompositionTargetRenderingAnimationUsingKeyFrames()
        { }

        /// <summary>
        /// Keyframes are sorted by KeyTime here, which Duration and the frame lookup in PerformNext
        /// rely on; OrderBy is stable, so frames with equal times keep their input order.
        /// </summary>
        public CompositionTargetRenderingAnimationUsingKeyFrames(Action<T> oTarget, IEnumerable<KeyFrame<T>> oKeyFrames)
        {
            Target = oTarget;

            KeyFrames = oKeyFrames.OrderBy(o => o.KeyTime).ToList();

            IsEnded = false;
        }

        public Action<T> Target { get; private set; }

        public List<KeyFrame<T>> KeyFrames { get; private set; }

        public Action AbortCallback { get; private set; }

        public Action CompletedCallback { get; private set; }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Taken from the last keyframe, so it is the end time only while the list is ordered; an
        /// empty list gives zero.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (!KeyFrames.Any())
                {
                    return TimeSpan.FromMilliseconds(0);
                }
                else
                {
                    return KeyFrames.Last().KeyTime;
                }
            }
        }

        public DateTime? StartAt { get; set; }

        public TimeSpan StartOffset { get; set; }

        public bool IsRunning { get; set; }

        public bool IsEnded { get; private set; }

        /// <summary>
        /// The callback is read before Reset clears it, so it still runs once after the animation
        /// has stopped.
        /// </summary>
        public void Abort()
        {
            if (IsRunning)
            {
                Action oAbortCallback = AbortCallback;

                Reset();

                if (oAbortCallback != null)
                {
                    oAbortCallback();
                }
            }
        }

        public void SkipToFill()
        {
            if (IsRunning)
            {
                skipToFill = true;
            }
        }

        /// <summary>
        /// Without a Target no value is computed, so completion is not reached through this method.
        /// </summary>
        public void PerformNextOnTarget(DateTime oRenderingTime)
        {
            if (Target != null)
            {
                Target(PerformNext(oRenderingTime));
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Elapsed time is measured from oRenderingTime; the list is stored as given, not sorted,
        /// so it has to arrive ordered by KeyTime.
        /// </summary>
        public void Begin(
            DateTime oRenderingTime,
            List<KeyFrame<T>> oKeyFrames,
            EasingFunctionBase oEasingFunction,
            Action oAbortCallback,
            Action oCompletedCallback
        )
        {
            StartAt = oRenderingTime;
            KeyFrames = oKeyFrames;
            AbortCallback = oAbortCallback;
            CompletedCallback = oCompletedCallback;
            IsRunning = true;
            skipToFill = false;
            IsEnded = false;
        }

        public T PerformNext(DateTime oRenderingTime)
        {
            // StartAt must hold a value, which Begin supplies.
            double dMillisecondsSinceStart = (oRenderingTime - StartAt.Value).TotalMilliseconds;

            var oLastValue = KeyFrames.Last().Value;

            var oResultValue = oLastValue;

            if (!skipToFill)
            {
                // Takes the last frame strictly before the elapsed time and the one after it. With
                // frames 0ms=0, 100ms=10, 200ms=20 and 150ms elapsed, from is 100ms, the fraction
                // is 50/100 = 0.5 and the result is 15. At 0ms elapsed no frame qualifies, so the
                // last frame's value is returned.
                var oFromKeyFrame = KeyFrames.LastOrDefault(o => o.KeyTime.TotalMilliseconds < dMillisecondsSinceStart);

                if (oFromKeyFrame != null)
                {
                    KeyFrame<T> oToKeyFrame = null;

                    int iFromKeyFramIndex = KeyFrames.IndexOf(oFromKeyFrame);

                    if (iFromKeyFramIndex < (KeyFrames.Count - 1))
                    {
                        oToKeyFrame = KeyFrames[iFromKeyFramIndex + 1];
                    }

                    if (oToKeyFrame != null)
                    {
                        double dMillisecondsSinceFromKey = dMillisecondsSinceStart - oFromKeyFrame.KeyTime.TotalMilliseconds;

                        double dMillisecondsTotal = oToKeyFrame.KeyTime.TotalMilliseconds - oFromKeyFrame.KeyTime.TotalMilliseconds;

                        double dNormalizedTime = dMillisecondsSinceFromKey / dMillisecondsTotal;

                        if (dNormalizedTime > 1)
                        {
                            dNormalizedTime = 1;
                        }

                        if (oFromKeyFrame.EasingFunction != null)
                        {
                            dNormalizedTime = oFromKeyFrame.EasingFunction.Ease(dNormalizedTime);
                        }

                        oResultValue = GetValueOnTime(oFromKeyFrame.Value, oToKeyFrame.Value, dNormalizedTime);
                    }
                }
            }

            // Completes when skipped or when elapsed time reaches the last KeyTime; the callback
            // is copied first because Reset nulls it, and the value computed above is still
            // returned.
            if (skipToFill || (dMillisecondsSinceStart >= Duration.TotalMilliseconds))
            {
                var oComplete = CompletedCallback;
                Reset();
                if (oComplete != null)
                {
                    oComplete();
                }
            }

            return oResultValue;
        }

        public T GetValueOnTime(T oFrom, T oTo, double dNormalizedTime)
        {
            // Only double is interpolated, through a Convert.ChangeType round trip; any other T
            // yields default(T).
            if (typeof(T) == typeof(Double))
            {
                return (T)Convert.ChangeType(GetValueOnTime((double)Convert.ChangeType(oFrom, typeof(double)), (double)Convert.ChangeType(oTo, typeof(double)), dNormalizedTime), typeof(T));
            }

            return default(T);
        }

        public double GetValueOnTime(double oFrom, double oTo, double dNormalizedTime)
        {
            // Linear blend: from 10 to 20 at 0.25 gives 12.5.
            return oFrom + (oTo - oFrom) * dNormalizedTime;
        }

        private void Reset()
        {
            skipToFill = false;
            IsRunning = false;
            // Resetting nulls the keyframes, so PerformNext throws until Begin is called again.
            // The target stays for the next run; only Dispose drops it.
            StartAt = DateTime.MinValue;
            KeyFrames = null;
            AbortCallback = null;
            CompletedCallback = null;
            IsEnded = true;
        }

        /// <summary>
        /// The Disposed flag makes repeated calls do nothing; the managed cleanup resets the run
        /// state without firing any callback.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!Disposed)
            {
                if (bDisposing)
                {
                    Reset();
                    Target = null;
                }

                Disposed = true;
            }
        }
    }
}
