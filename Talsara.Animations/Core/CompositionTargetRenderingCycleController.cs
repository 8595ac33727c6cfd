/*
 * A static registry of per-frame participants. The host calls OnCompositionTargetRendering once
 * per frame; it records the time since the previous call and then passes the frame's times to each
 * registered entry in list order. Entries flagged Disposed are removed during that pass instead of
 * being called. Null entries are skipped but stay in the list. The state is static and shared by
 * all callers.
 */
using System;
using System.Collections.Generic;

namespace Talsara.Animations.Core
{
    /// <summary>
    /// Class to handle the rendering cycle associated with the animations in each element
    /// </summary>
    public static class CompositionTargetRenderingCycleController
    {
        public static DateTime LastCurrentTimeLocal { get; private set; }
        public static TimeSpan LastFrameTime { get; private set; }

        /// <summary>
        /// Useful to calculate next frame position
        /// </summary>
        public static DateTime TimeOneFramePast
        {
            get
            {
                // This equals the local time passed on the previous frame. For example, a current
                // time of 0.050 s with a frame time of 16 ms gives 0.034 s.
                return LastCurrentTimeLocal - LastFrameTime;
            }
        }

        private static readonly IList<ICompositionTargetRenderingCycle> _compositionTargetRenderingCycleList = new List<ICompositionTargetRenderingCycle>();

        /// <summary>
        /// On Unit test mode it will throw exceptions
        /// </summary>
        public static bool UnitTestMode { get; set; }

        #region Rendering Events
        ///<summary>
        /// Called by UI Thread at screen refresh rate
        ///</summary>
        public static void OnCompositionTargetRendering(DateTime currentTimeLocal, DateTime currentTimeUtc)
        {
            // On the first call LastCurrentTimeLocal is still default(DateTime), so this first
            // frame time spans everything since DateTime.MinValue.
            LastFrameTime = currentTimeLocal - LastCurrentTimeLocal;
            LastCurrentTimeLocal = currentTimeLocal;

            for (int i = 0; i < _compositionTargetRenderingCycleList.Count; i++)
            {
                var ctrc = _compositionTargetRenderingCycleList[i];
                if (ctrc != null)
                {
                    if (ctrc.Disposed)
                    {
                        UnregisterCompositionTargetRenderingCycle(ctrc);
                        // Remove shifts later entries down by one, so stepping back makes the loop
                        // revisit this index; otherwise the entry after a disposed one would be
                        // skipped this frame.
                        --i;
                    }
                    else
                    {
                        try
                        {
                            ctrc.OnCompositionTargetRendering(currentTimeLocal, currentTimeUtc);
                        }
                        catch (Exception ex)
                        {
                            if (UnitTestMode)
                            {
                                // Rethrowing ends the pass, so later entries get no call this
                                // frame; outside unit test mode the error is only logged and the
                                // loop continues.
                                throw;
                            }
                            System.Diagnostics.Debug.WriteLine(ex);
                        }
                    }
                }
            }
        }

        public static void RegisterCompositionTargetRenderingCycle(ICompositionTargetRenderingCycle compositionTargetRenderingCycle)
        {
            // Duplicates are not checked, so an entry registered twice is called twice per frame,
            // and one Unregister removes only the first occurrence.
            _compositionTargetRenderingCycleList.Add(compositionTargetRenderingCycle);
        }

        public static void UnregisterCompositionTargetRenderingCycle(ICompositionTargetRenderingCycle compositionTargetRenderingCycle)
        {
            _compositionTargetRenderingCycleList.Remove(compositionTargetRenderingCycle);
        }
        #endregion
    }
}
