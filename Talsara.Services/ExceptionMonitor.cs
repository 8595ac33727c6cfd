/*
 * Runs a delegate so that any exception it throws is first passed to the optional OnErrorFunc
 * callback and then rethrown as a FaultException that carries only the exception's message. The
 * synchronous overloads call the delegate directly. The Async overloads call it, block on the task
 * it returns and, in the generic form, convert the result to T. A null delegate is ignored: the
 * void forms do nothing and the generic forms return default(T). Because the caller gets a plain
 * FaultException, the original exception type and stack trace reach only OnErrorFunc.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;

namespace Talsara.Services
{
    [DebuggerStepThrough]
    public static class ExceptionMonitor
    {
        #region Public Methods

        public static T Execute<T>(ExceptionMonitorAction<T> oAction)
        {
            if (oAction != null)
            {
                try
                {
                    // A null delegate skips this block and falls through to default(T).
                    return oAction();
                }
                catch (Exception ex)
                {
                    if (OnErrorFunc != null)
                    {
                        // The MethodInfo of the delegate is formatted into the text, so the log
                        // names the method that failed.
                        OnErrorFunc(string.Format(CultureInfo.InvariantCulture, "Failed to execute action '{0}'", oAction.Method), ex);
                    }

                    // Only ex.Message becomes the fault reason; the inner exception is not
                    // attached.
                    throw new FaultException(new FaultReason(ex.Message));
                }
            }

            return default(T);
        }

        public static void Execute(Action oAction)
        {
            if (oAction != null)
            {
                try
                {
                    oAction();
                }
                catch (Exception ex)
                {
                    if (OnErrorFunc != null)
                    {
                        OnErrorFunc(string.Format(CultureInfo.InvariantCulture, "Failed to execute action '{0}'", oAction.Method), ex);
                    }

                    throw new FaultException(new FaultReason(ex.Message));
                }
            }
        }

        public static T ExecuteAsync<T>(ExceptionMonitorAsyncAction<T> oAction)
        {
            if (oAction != null)
            {
                try
                {
                    var task = oAction();
                    // A failed task makes Wait throw an AggregateException, so that wrapper is
                    // what reaches the catch below.
                    task.Wait();
                    object result = task.Result;
                    // Result is returned as is when it is already a T; otherwise
                    // Convert.ChangeType converts it, for example a boxed int 5 with T = long
                    // gives 5L. A failed conversion is caught and rethrown as a fault like any
                    // other error.
                    return result is T ? (T)result : (T)Convert.ChangeType(result, typeof(T));
                }
                catch (Exception ex)
                {
                    if (OnErrorFunc != null)
                    {
                        OnErrorFunc(string.Format(CultureInfo.InvariantCulture, "Failed to execute action '{0}'", oAction.Method), ex);
                    }

                    throw new FaultException(new FaultReason(ex.Message));
                }
            }

            return default(T);
        }

        public static void ExecuteAsync(ExceptionMonitorAction oAction)
        {
            if (oAction != null)
            {
                try
                {
                    var task = oAction();
                    // Blocks the calling thread until the task ends, so faults are raised before
                    // this method returns.
                    task.Wait();
                }
                catch (Exception ex)
                {
                    if (OnErrorFunc != null)
                    {
                        OnErrorFunc(string.Format(CultureInfo.InvariantCulture, "Failed to execute action '{0}'", oAction.Method), ex);
                    }

                    throw new FaultException(new FaultReason(ex.Message));
                }
            }
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// A process-wide callback shared by every overload; null means errors are only rethrown
        /// and not reported.
        /// </summary>
        public static Action<string, Exception> OnErrorFunc { get; set; }

        #endregion Public Properties
    }
}
