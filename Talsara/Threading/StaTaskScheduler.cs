/*
 * Runs tasks on a fixed set of STA background threads that all take work from one shared blocking
 * queue. QueueTask adds to the queue, each thread loops over its consuming enumeration, and
 * Dispose ends those loops by completing adding and then joining every thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Talsara.Threading
{
    /// <summary>
    /// Runs tasks on a fixed number of background threads in the single-threaded apartment, as
    /// file dialogs and imaging need.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly List<Thread> threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1) throw new ArgumentOutOfRangeException("numberOfThreads");

            threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    // This blocks while the queue is empty and ends once adding is completed and
                    // the queue is drained.
                    foreach (var task in tasks.GetConsumingEnumerable())
                    {
                        TryExecuteTask(task);
                    }
                }) { IsBackground = true };
                // The apartment has to be set before the thread starts, which is why starting
                // waits until all threads are built.
                thread.SetApartmentState(ApartmentState.STA);
                return thread;
            }).ToList();
            threads.ForEach(t => t.Start());
        }

        public override int MaximumConcurrencyLevel
        {
            get { return threads.Count; }
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Only an STA caller may run a task inline, so an MTA thread never executes it itself.
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        /// <summary>
        /// Lets the threads finish the queued tasks and waits for them.
        /// </summary>
        public void Dispose()
        {
            // The collection is disposed only after every thread has drained it and been joined.
            tasks.CompleteAdding();
            threads.ForEach(t => t.Join());
            tasks.Dispose();
        }
    }
}
