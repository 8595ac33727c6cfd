/*
 * Holds the shared timing, callback and lifecycle state for animations that are stepped once per
 * rendered frame. Subclasses provide Begin and the per-frame PerformNextOnTarget. Dispose(true)
 * calls Reset, which clears callbacks and timing, marks the animation ended, and then sets
 * Disposed.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Media.Animation;

#endregion



namespace Talsara.Animations.Animations
{
    public abstract class CompositionTargetRenderingAnimationBase : ICompositionTargetRenderingAnimation, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by SkipToFill while running. Subclasses read it to jump to the final value.
        /// </summary>
        protected bool skipToFill;

        #endregion
       

        #region Public Properties
        public string Name { get; set; }

        
        /// <summary>
        /// Abort invokes this only while IsRunning is true.
        /// </summary>
        public Action AbortCallback { get; internal set; }

        
        public Action CompletedCallback { get; internal set; }

        public bool Disposed { get; protected set; }

        public IEasingFunction EasingFunction { get; set; }

        
        public TimeSpan Duration { get; internal set; }


        public bool IsEnded { get; protected set; }

        
        public virtual bool IsRunning { get;  set; }

        
        public DateTime? StartAt { get; set; }

        
        public TimeSpan StartOffset { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only calls AbortCallback. It does not itself stop the animation or change IsRunning.
        /// </summary>
        public void Abort()
        {
            if(IsRunning)
            {
                var oAbortCallback = AbortCallback;
                if (oAbortCallback != null) oAbortCallback();
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Has no effect unless the animation is running.
        /// </summary>
        public void SkipToFill()
        {
            if (!IsRunning) return;
            skipToFill = true;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Runs Reset only on the first managed dispose, and then sets Disposed.
        /// </summary>
        protected virtual void Dispose(bool managed)
        {
            if (Disposed) return;
            if(managed) Reset();
            Disposed = true;
        }
        
        
        protected virtual void Reset()
        {
            
            skipToFill = false;
            IsRunning = false;
            // StartAt becomes DateTime.MinValue rather than null.
            StartAt = DateTime.MinValue;
            StartOffset = new TimeSpan();
            EasingFunction = null;
            AbortCallback = null;
            CompletedCallback = null;
            IsEnded = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called once per frame with the frame's rendering time.
        /// </summary>
        public abstract void PerformNextOnTarget(DateTime oRenderingTime);

        public abstract void Begin();

        #endregion
    }
}
