/*
 * Drives the static frame controller by hand, with frame times measured from a fixed start, to
 * check how storyboards start, step, complete and are dropped, and that one failing handler does
 * not stop the others. Pump turns a millisecond offset into a local and a UTC time and calls the
 * controller's rendering handler. RecordingAnimation logs each frame's offset and reports itself
 * ended once the time reaches its start plus its duration. The controller is shared static state,
 * and UnitTestMode is true again after each test here.
 */
using System;
using System.Collections.Generic;
using Talsara.Animations.Animations;
using Talsara.Animations.Core;
using Talsara.Animations.Enums;
using Xunit;

namespace Lie.Tests.TalsaraAnimations
{
    // The typed animations (CompositionTargetRenderingAnimationBase<T>) hold an IEasingFunction field and so
    // need PresentationCore to load, which Mono lacks; the storyboard and the frame pump are driven here with
    // an animation that records the frames it is stepped at and ends after its duration.
    public class FramePumpTests
    {
        /// <summary>
        /// The fixed origin of all frame times, so the recorded frames are whole millisecond
        /// offsets.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2020, 1, 1, 12, 0, 0);

        private sealed class RecordingAnimation : ICompositionTargetRenderingAnimation
        {
            public readonly List<double> Frames = new List<double>();
            public DateTime? StartAt { get; set; }
            public TimeSpan StartOffset { get; set; }
            public bool IsRunning { get; set; }
            public TimeSpan Duration { get; set; }
            public bool IsEnded { get; private set; }
            public bool Disposed { get; private set; }
            public void Abort() { }
            public void SkipToFill() { }
            public void Dispose() { Disposed = true; }

            public void PerformNextOnTarget(DateTime renderingTime)
            {
                Frames.Add((renderingTime - Start).TotalMilliseconds);
                // Comparing with a null StartAt gives false, so an animation that was never given
                // a start does not end.
                IsEnded = renderingTime >= StartAt + Duration;
            }
        }

        private sealed class ThrowingCycle : ICompositionTargetRenderingCycle
        {
            public bool Disposed { get; set; }
            public void Dispose() { Disposed = true; }

            public void OnCompositionTargetRendering(DateTime renderingTimeLocal, DateTime renderingTimeUtc)
            {
                throw new InvalidOperationException();
            }
        }

        private static void Pump(double milliseconds)
        {
            var now = Start.AddMilliseconds(milliseconds);
            CompositionTargetRenderingCycleController.OnCompositionTargetRendering(now, now.ToUniversalTime());
        }

        [Fact]
        public void FramePumpStepsStoryboardsFromTheirStartOverTheirDurationThenCompletesAndDropsThem()
        {
            CompositionTargetRenderingCycleController.UnitTestMode = true;
            var shortOne = new RecordingAnimation { Duration = TimeSpan.FromMilliseconds(50) };
            var delayed = new RecordingAnimation { StartOffset = TimeSpan.FromMilliseconds(50), Duration = TimeSpan.FromMilliseconds(100) };
            var shortBoard = new CompositionTargetRenderingStoryboard();
            shortBoard.AddAnimation(shortOne);
            var board = new CompositionTargetRenderingStoryboard();
            board.AddAnimation(delayed);
            var started = 0;
            var completed = 0;
            shortBoard.Begin(Start);
            // Only the delayed board gets start and completion callbacks.
            board.Begin(Start, () => started++, () => completed++);

            // Trace: the short animation steps at 0 and ends at 0 + 50. The delayed one starts at
            // its offset of 50 and ends at 50 + 100 = 150, so nothing has completed by 100. By the
            // frame at 200 the board is gone and records nothing.
            Pump(0);
            Pump(50);
            Pump(100);
            Assert.Equal(0, completed);
            Pump(150);
            Pump(200);

            // StartAt is the board's start plus the animation's offset.
            Assert.Equal(Start.AddMilliseconds(50), delayed.StartAt);
            Assert.Equal(new[] { 0d, 50d }, shortOne.Frames);
            Assert.Equal(new[] { 50d, 100d, 150d }, delayed.Frames);
            Assert.Equal(1, started);
            Assert.Equal(1, completed);
            // Once everything in a board has ended, the board and its animations are disposed.
            Assert.True(board.Disposed && delayed.Disposed);
        }

        [Fact]
        public void AHandlerThatThrowsDoesNotKeepTheLaterOnesFromTheirFrames()
        {
            var thrower = new ThrowingCycle();
            // The throwing cycle is registered before the board begins. UnitTestMode is off only
            // for these two frames, and the finally turns it back on and disposes the thrower even
            // if a frame throws.
            CompositionTargetRenderingCycleController.RegisterCompositionTargetRenderingCycle(thrower);
            var animation = new RecordingAnimation { Duration = TimeSpan.FromMilliseconds(50) };
            var board = new CompositionTargetRenderingStoryboard();
            board.AddAnimation(animation);
            board.Begin(Start);
            CompositionTargetRenderingCycleController.UnitTestMode = false;
            try
            {
                Pump(0);
                Pump(50);
            }
            finally
            {
                thrower.Dispose();
                CompositionTargetRenderingCycleController.UnitTestMode = true;
            }

            // Both frames still reached the animation, despite the exception in the other handler.
            Assert.Equal(new[] { 0d, 50d }, animation.Frames);
        }

        [Fact]
        public void AnimationTypeMembersHaveDistinctBits()
        {
            // HasFlag(b) is true when all of b's bits are set in a, so this fails if any member is
            // zero; All must hold none of the bits of Translation, Scale or Rotation.
            var types = new[] { AnimationType.All, AnimationType.Translation, AnimationType.Scale, AnimationType.Rotation };
            foreach (var a in types)
                Assert.DoesNotContain(types, b => b != a && a.HasFlag(b));
        }
    }
}
