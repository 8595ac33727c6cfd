/*
 * Runs a group of animations that move forward on each composition-target rendering tick instead
 * of by the WPF timing clock. Animations are added one at a time, or converted from a WPF
 * Storyboard's children. Begin fixes each animation's absolute start, stores the callbacks and
 * registers the storyboard with CompositionTargetRenderingCycleController. Each tick advances the
 * animations that are due and fires the startup callback once. When every animation has ended, the
 * tick fires the completion callback and the storyboard disposes itself.
 */
namespace Talsara.Animations.Animations {
    using Talsara.Animations.Core;
    using Talsara.Animations.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Animation;

    public class CompositionTargetRenderingStoryboard : ICompositionTargetRenderingCycle, IDisposable {
        /// <summary>
        /// Set only by Begin; until then Abort skips the abort callback and SkipToFill does
        /// nothing.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// Ticks earlier than this time are ignored entirely.
        /// </summary>
        DateTime startAt;

        readonly List<ICompositionTargetRenderingAnimation> animationsList = new List<ICompositionTargetRenderingAnimation>();

        public CompositionTargetRenderingStoryboard() {
        }
        public CompositionTargetRenderingStoryboard(FrameworkElement oContainingObject, Storyboard oStoryboard, DateTime oStartAt) {
            // A null storyboard or null children leaves the list empty; an empty storyboard
            // completes on its first tick after Begin.
            if(oStoryboard == null || oStoryboard.Children == null) return;
            AddAnimations(CtrAnimationConverter.Convert(oContainingObject, oStartAt, oStoryboard.Children));
        }

        public int AnimationsCount { get { return animationsList.Count; } }

        public Action AbortCallback { get; private set; }
        public Action CompletedCallback { get; internal set; }
        public bool IsStarted { get; private set; }
        public Action StartupCallback { get; private set; }
        public bool Disposed { get; private set; }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void OnCompositionTargetRendering(DateTime renderingTimeLocal, DateTime renderingTimeUtc) {
            // Before the start time, even the startup callback is held back.
            if(renderingTimeLocal < startAt) return;
            if(!IsStarted) {
                IsStarted = true;
                if(StartupCallback != null) StartupCallback();
            }

            var isStoryboardEnded = true;
            // Iterates a copy, so the list can change during the loop without breaking
            // enumeration.
            foreach(var oAnimation in animationsList.ToArray()) {
                if(oAnimation.IsEnded) continue;
                // An animation whose own start is still ahead is not advanced but still counts as
                // running, so the storyboard stays alive.
                if(renderingTimeLocal >= oAnimation.StartAt) oAnimation.PerformNextOnTarget(renderingTimeLocal);
                if(!oAnimation.IsEnded) isStoryboardEnded = false;
            }

            // With two animations where only one has ended, this returns; only when none is left
            // running do completion and disposal follow.
            if(!isStoryboardEnded) return;
            if(CompletedCallback != null) CompletedCallback();
            Dispose();
        }
        public void Abort() {
            // Disposal happens even when Begin was never called.
            if(isRunning && AbortCallback != null) AbortCallback();
            Dispose();
        }
        public void AddAnimation(ICompositionTargetRenderingAnimation oAnimation) {
            if(oAnimation == null) return;
            animationsList.Add(oAnimation);
        }
        void AddAnimations(IEnumerable<ICompositionTargetRenderingAnimation> oAnimations) {
            if(oAnimations == null) return;
            foreach(var oAnimation in oAnimations)
                AddAnimation(oAnimation);
        }
        public void Begin() { Begin(AnimationInterface.DateTimeNow, null, null); }
        public void Begin(DateTime startTime) { Begin(startTime, null, null, null); }
        public void Begin(DateTime startTime, Action completedCallback) { Begin(startTime, null, null, completedCallback); }
        public void Begin(Action startupCallback) { Begin(AnimationInterface.DateTimeNow, startupCallback, null, null); }
        public void Begin(DateTime startTime, Action startupCallback, Action completedCallback) { Begin(startTime, startupCallback, null, completedCallback); }
        public void Begin(Action startupCallback, Action completedCallback) {
            Begin(AnimationInterface.DateTimeNow, startupCallback, null, completedCallback);
        }
        public void Begin(DateTime startTime, Action startupCallback, Action abortCallback, Action completedCallback) {
            // Animations that already have a start keep it; the rest get startTime plus their
            // offset, e.g. 10:00:00 plus 2 s gives 10:00:02.
            foreach(var oAnimation in animationsList)
                if(oAnimation.StartAt == null) oAnimation.StartAt = startTime.Add(oAnimation.StartOffset);

            startAt = startTime;

            StartupCallback = startupCallback;
            AbortCallback = abortCallback;
            CompletedCallback = completedCallback;
            isRunning = true;
            foreach(var oAnimation in animationsList)
                oAnimation.IsRunning = true;
            // Registration comes last, so callbacks and start times are set before any tick can
            // reach this storyboard.
            CompositionTargetRenderingCycleController.RegisterCompositionTargetRenderingCycle(this);
        }

        protected virtual void Dispose(bool disposeManaged) {
            // A second Dispose does nothing; callbacks are dropped so none fires after disposal.
            if(Disposed) return;
            if(disposeManaged) {
                CompletedCallback = null;
                AbortCallback = null;
                StartupCallback = null;
                foreach(var oAnimation in animationsList)
                    oAnimation.Dispose();
                animationsList.Clear();
            }
            Disposed = true;
        }
        public DateTime GetStoryboardEndedTime() {
            // Returns the latest start plus duration, e.g. start 10:00:00 with 3 s gives 10:00:03;
            // animations without a start count as DateTime.MinValue, and Max throws on an empty
            // list.
            return animationsList.Max(oAnimation => {
                if(oAnimation.StartAt == null) return DateTime.MinValue;
                return oAnimation.StartAt.Value.Add(oAnimation.Duration);
            } );
        }

        public void SkipToFill() {
            if(!isRunning) return;
            foreach(var oAnimation in animationsList)
                oAnimation.SkipToFill();
        }

        /// <summary>
        /// Builds a one-animation storyboard that begins at the current time.
        /// </summary>
        public static CompositionTargetRenderingStoryboard Start(ICompositionTargetRenderingAnimation animation, Action startupCallback = null, Action completedCallback = null) {
            var oCtrStoryboard = new CompositionTargetRenderingStoryboard();
            oCtrStoryboard.AddAnimation(animation);
            oCtrStoryboard.Begin(startupCallback, completedCallback);
            return oCtrStoryboard;
        }
        /// <summary>
        /// Same as above, but with an explicit start time and no abort callback.
        /// </summary>
        public static CompositionTargetRenderingStoryboard Start(ICompositionTargetRenderingAnimation animation, DateTime startAt, Action startupCallback = null, Action completedCallback = null) {
            var oCtrStoryboard = new CompositionTargetRenderingStoryboard();
            oCtrStoryboard.AddAnimation(animation);
            oCtrStoryboard.Begin(startAt, startupCallback, completedCallback);
            return oCtrStoryboard;
        }
    }
}
