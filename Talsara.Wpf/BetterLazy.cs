using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Talsara.UI;

namespace Talsara.Wpf
{
    /// <summary>
    ///     Better lazy loading class
    /// </summary>
    /// <typeparam name="T">Type of object to load</typeparam>
    public class BetterLazy<T> : ObservableObject where T : class
    {
        /// <summary>
        ///     callback to call when the data is loaded
        /// </summary>
        private readonly Action<T> callBack;

        /// <summary>
        /// Guards the check-and-set of loading so only one load runs at a time.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        ///     function to call when loading the item
        /// </summary>
        private readonly Func<T> loadingFunction;

        /// <summary>
        ///     set to true if the object is loading
        /// </summary>
        private bool loading;

        /// <summary>
        ///     value of the lazily loaded object
        /// </summary>
        private T value;

        /// <summary>
        ///     Initializes a new instance of the BetterLazy class.
        /// </summary>
        /// <param name="loadingFunction">Function to load object</param>
        /// <param name="callBack">Function to call when object is loaded</param>
        public BetterLazy(Func<T> loadingFunction, Action<T> callBack = null, bool useNewStaThread = false)
        {
            this.loadingFunction = loadingFunction;
            this.callBack = callBack;
            UseNewSTAThread = useNewStaThread;
        }

        public enum LoadState
        {
            Unloaded,
            Loading,
            Loaded,
            NothingToLoad
        }

        public T Value
        {
            get
            {
                // Null means "not available yet": the first read, or a read during a load, starts
                // loading and returns null. Bindings pick up the value from the PropertyChanged
                // raised when the load ends.
                if (value != null && !loading) return this.value;
                StartLoading();
                return null;
            }
            private set
            {
                this.value = value;
                OnPropertyChanged(() => Value);
            }
        }

        public bool UseNewSTAThread { get; set; }

        public static Task<TE> StartStaTask<TE>(Func<TE> func)
        {
            var tcs = new TaskCompletionSource<TE>();
            var thread = new Thread(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception e)
                {
                    // The exception is forwarded to the returned task instead of escaping on the
                    // worker thread.
                    tcs.SetException(e);
                }
            });
            // STA lets the loading function create objects that need a single-threaded apartment.
            // A new thread is made for each call.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        [field: NonSerialized]
        public event EventHandler<LoadedEventArgs> Loaded;
        public event EventHandler<EventArgs.ObjectEventArgs<Exception>> LoadingFailed;

        /// <summary>
        ///     Resets the LazyLoading class
        /// </summary>
        public void Reset()
        {
            // The old value is dropped at once, so Value reads return null until the reload
            // finishes.
            value = null;
            StartLoading();
        }

        private void OnLoadingFailed(Exception exception)
        {
            if (LoadingFailed != null)
                LoadingFailed(this, new EventArgs.ObjectEventArgs<Exception>(exception));
        }

        private void OnLoaded(T loadedObject)
        {
            if (callBack != null)
                callBack(loadedObject);

            if (Loaded != null)
                Loaded(this, new LoadedEventArgs(value));
        }

        /// <summary>
        ///     Starts lazy loading of type
        /// </summary>
        private void StartLoading()
        {
            // prevent others from loading this resource
            if (!loading && value == null)
                lock (lockObject)
                {
                    // Rechecked under the lock because another thread may have started a load
                    // between the outer check and taking the lock.
                    if (!loading && value == null)
                    {
                        loading = true;

                        if (UseNewSTAThread)
                            StartStaTask(loadingFunction).ContinueWith(task =>
                            {
                                // Cleared before Value is assigned so that reads made from the
                                // PropertyChanged handlers see the new value instead of null.
                                loading = false;
                                if (task.IsFaulted)
                                {
                                    OnLoadingFailed(task.Exception.InnerException);
                                    return;
                                }
                                Value = task.Result;
                                OnLoaded(task.Result);
                            });
                        else
                            loadingFunction.BeginInvoke(CallBack, loadingFunction);
                    }
                }
        }

        private void CallBack(IAsyncResult iar)
        {
            try
            {
                // Assigns the field directly, so the setter raises no notification here; the
                // finally block raises it. Loading is cleared first so that the callback reads the
                // new value, as on the STA path.
                value = ((Func<T>) iar.AsyncState).EndInvoke(iar);
                loading = false;
                OnLoaded(value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                OnLoadingFailed(e);
            }
            finally
            {
                loading = false;
                OnPropertyChanged(() => Value);
            }
        }

        #region EventArgs

        /// <summary>
        ///     Argument for the loaded event
        /// </summary>
        public class LoadedEventArgs : System.EventArgs
        {
            private readonly T loadedOne;

            public LoadedEventArgs(T loadedOne)
            {
                this.loadedOne = loadedOne;
            }

            public T LoadedObject
            {
                get { return loadedOne; }
            }
        }

        #endregion
    }
}
