/*
 * Tracks registered IWeakObject instances through weak references and disposes those that report
 * ShouldBeDisposed. A single lazily built instance owns the list. Building it also starts a
 * repeating timer and subscribes to GarbageCollectorHelper.GcApproachingCollection, and both of
 * these run the same sweep. A WeakReference does not keep its target alive, so registering an
 * object does not stop it from being collected, and entries whose targets were collected are
 * dropped on the next sweep.
 */
using System;
using System.Collections.Generic;
using Talsara.Tools;
using Timer = System.Timers.Timer;

namespace Talsara.LeakPrevention
{
    public class SupportingGarbageCollector
    {
        /// <summary>
        /// The timer period is in milliseconds, so 10000 means a sweep every 10 seconds, on top of
        /// the sweeps triggered by the helper's event.
        /// </summary>
        private const double CHECK_INTERVAL_IN_MS = 10000;

        private readonly static object _lockObject = new object();
        private readonly List<WeakReference> weakObjects = new List<WeakReference>();
        private static SupportingGarbageCollector _instance;
        /// <summary>
        /// This field is static and is assigned only when the instance is first built, so only one
        /// timer is ever created.
        /// </summary>
        private static Timer _timer;

        private static SupportingGarbageCollector Instance
        {

            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new SupportingGarbageCollector();
                            _timer = new Timer(CHECK_INTERVAL_IN_MS)
                            {
                                AutoReset = true,
                                Enabled = true
                            };
                            _timer.Elapsed += _instance.HandleGcApproachingCollection;
                            GarbageCollectorHelper.GcApproachingCollection += _instance.HandleGcApproachingCollection;
                        }

                    }
                }
                return _instance;
            }
        }

        public static void Register(IWeakObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Register takes the same lock as the sweep, so adding an entry never overlaps with
            // removals. The Instance getter takes this lock again inside, and Monitor locks are
            // reentrant, so this does not deadlock.
            lock (_lockObject)
                Instance.weakObjects.Add(new WeakReference(obj));
        }

        private void CheckWeakObjects()
        {
            lock (_lockObject)
            foreach (var weakReference in weakObjects.ToArray())
            {
                if (!weakReference.IsAlive || weakReference.Target == null)
                {
                    weakObjects.Remove(weakReference);
                    continue;
                }

                var weakObject = weakReference.Target as IWeakObject;

                if (weakObject == null)
                {
                    weakObjects.Remove(weakReference);
                    continue;
                }

                if (!weakObject.ShouldBeDisposed)
                    continue;

                weakObject.Dispose();
                // The entry is removed right after Dispose, so the sweep disposes each registered
                // object at most once.
                weakObjects.Remove(weakReference);
            }
        }

        private void HandleGcApproachingCollection(object sender, System.EventArgs e)
        {
            CheckWeakObjects();
        }
    }
}
