using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Talsara.Wpf.Animation
{
    /// <summary>
    /// CallbackStoryboard
    /// Derived from Storyboard to serve completion events. All the Storyboard functionality
    /// remains unchanged; an optional inner storyboard is used instead of the base class when given. The callback will be set automatically. 
    /// </summary>
    public class CallbackStoryboard : Storyboard, IDisposable
    {
        #region Fields.

        /// <summary>
        /// Set before the callback runs, so that Dispose does not invoke the same callback a second
        /// time.
        /// </summary>
        private bool callbackExecuted;
        /// <summary>
        /// When set, every Begin and Stop is forwarded here, and only this storyboard's Completed
        /// event is listened to.
        /// </summary>
        private Storyboard innerStoryboard;

        #endregion

        #region Constructor/Destructor.

        /// <summary>
        /// CallbackStoryboard Konstruktor.
        /// </summary>
        public CallbackStoryboard()
        {
            // This constructor has no inner storyboard, so the base storyboard's own Completed
            // event drives the callback.
            Completed += CallbackStoryboard_Completed;
            AutoDisposeAfterComplete = true;
        }

        /// <summary>
        /// CallbackStoryboard Konstruktor.
        /// </summary>
        /// <param name="oCompleteCallback">
        /// Der Callback der beim Completion Event zusätzlich aufgerufen wird.
        /// </param>
        public CallbackStoryboard(Action oCompleteCallback) :
            this()
        {
            CompleteCallback = oCompleteCallback;
        }

        /// <summary>
        /// CallbackStoryboard Konstruktor.
        /// </summary>
        /// <param name="storyboard">
        /// Die interne Storyboard die verwand werden soll.
        /// </param>
        public CallbackStoryboard(Storyboard storyboard)
        {
            // This constructor does not chain to the parameterless one. It sets the defaults
            // itself and hooks either the inner or the own Completed event, never both.
            AutoDisposeAfterComplete = true;
            if (storyboard != null)
            {
                // A frozen Freezable cannot be modified, so the Completed handler is attached to
                // an unfrozen clone. The caller's instance then stays untouched.
                if (storyboard.IsFrozen)
                    storyboard = storyboard.Clone();

                innerStoryboard = storyboard;
                innerStoryboard.Completed += InnerStoryboard_Completed;
            }
            else
                Completed += CallbackStoryboard_Completed;
        }

        /// <summary>
        /// CallbackStoryboard Konstruktor.
        /// </summary>
        /// <param name="storyboard">
        /// Die interne Storyboard die verwand werden soll.
        /// </param>
        /// <param name="completeCallback">
        /// Der Callback der beim Completion Event zusätzlich aufgerufen wird.
        /// </param>
        public CallbackStoryboard(Storyboard storyboard, Action completeCallback) :
            this(storyboard)
        {
            CompleteCallback = completeCallback;
        }

        /// <summary>
        /// CallbackStoryboard Konstruktor.
        /// </summary>
        /// <param name="strStoryboardResource">
        /// Name der beim aktuellen Application Handle angegebene
        /// Ressource die geladen und ausgeführt werden soll.
        /// </param>
        /// <param name="completeCallback">
        /// Der Callback der beim Completion Event zusätzlich aufgerufen wird.
        /// </param>
        public CallbackStoryboard(string strStoryboardResource, Action completeCallback) :
            this(CloneResource(Application.Current.FindResource(strStoryboardResource) as Storyboard))
        {
            CompleteCallback = completeCallback;
        }

        #endregion

        /// <summary>
        /// Returns a private copy of a shared resource storyboard, so handlers are attached per instance.
        /// </summary>
        private static Storyboard CloneResource(Storyboard storyboard)
        {
            return storyboard != null ? storyboard.Clone() : null;
        }

        #region Properties.

        /// <summary>
        /// Eigenschaft: CompleteCallback.
        /// Der zusätzliche Callback der beim Completion Event mit ausgeführt wird.
        /// </summary>
        public Action CompleteCallback { get;  set; }

        /// <summary>
        /// Eigenschaft: Disposed.
        /// Gibt TRUE zurück wenn die Storyboard disposed ist.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Eigenschaft: AutoDisposeAfterComplete.
        /// Gibt TRUE zurück wenn nach Abschluss der Storyboard die Storyboard automatisch 
        /// disposed werden soll.
        /// </summary>
        public bool AutoDisposeAfterComplete { get; set; }

        #endregion

        #region Methods.

        /// <summary>
        /// Detaches the handlers and runs the callback if completion has not yet run it. A second
        /// call does nothing.
        /// </summary>
        public new void Dispose()
        {
            // Dispose ausführen.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// These methods hide the base methods rather than override them. Only calls through a
        /// CallbackStoryboard reference are forwarded to the inner storyboard; calls through a
        /// Storyboard reference run the base storyboard.
        /// </summary>
        public new void Begin()
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin();
            else
                base.Begin();
        }

        public new void Begin(FrameworkContentElement containingObject)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject);
            else
                base.Begin(containingObject);
        }

        public new void Begin(FrameworkElement containingObject)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject);
            else
                base.Begin(containingObject);
        }

        public new void Begin(FrameworkContentElement containingObject, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, isControllable);
            else
                base.Begin(containingObject, isControllable);
        }

        public new void Begin(FrameworkContentElement containingObject, HandoffBehavior handoffBehavior)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, handoffBehavior);
            else
                base.Begin(containingObject, handoffBehavior);
        }

        public new void Begin(FrameworkElement containingObject, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, isControllable);
            else
                base.Begin(containingObject, isControllable);
        }

        public new void Begin(FrameworkElement containingObject, FrameworkTemplate frameworkTemplate)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, frameworkTemplate);
            else
                base.Begin(containingObject, frameworkTemplate);
        }

        public new void Begin(FrameworkElement containingObject, HandoffBehavior handoffBehavior)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, handoffBehavior);
            else
                base.Begin(containingObject, handoffBehavior);
        }

        public new void Begin(FrameworkContentElement containingObject, HandoffBehavior handoffBehavior, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, handoffBehavior, isControllable);
            else
                base.Begin(containingObject, handoffBehavior, isControllable);
        }

        public new void Begin(FrameworkElement containingObject, FrameworkTemplate frameworkTemplate, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, frameworkTemplate, isControllable);
            else
                base.Begin(containingObject, frameworkTemplate, isControllable);
        }

        public new void Begin(FrameworkElement containingObject, FrameworkTemplate frameworkTemplate, HandoffBehavior handoffBehavior)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, frameworkTemplate, handoffBehavior);
            else
                base.Begin(containingObject, frameworkTemplate, handoffBehavior);
        }

        public new void Begin(FrameworkElement containingObject, HandoffBehavior handoffBehavior, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, handoffBehavior, isControllable);
            else
                base.Begin(containingObject, handoffBehavior, isControllable);
        }

        public new void Begin(FrameworkElement containingObject, FrameworkTemplate frameworkTemplate, HandoffBehavior handoffBehavior, bool isControllable)
        {
            if (innerStoryboard != null)
                innerStoryboard.Begin(containingObject, frameworkTemplate, handoffBehavior, isControllable);
            else
                base.Begin(containingObject, frameworkTemplate, handoffBehavior, isControllable);
        }

        public new void Stop()
        {
            if (innerStoryboard != null)
                innerStoryboard.Stop();
            else
                base.Stop();
        }

        public new void Stop(FrameworkContentElement containingObject)
        {
            if (innerStoryboard != null)
                innerStoryboard.Stop(containingObject);
            else
                base.Stop(containingObject);
        }

        public new void Stop(FrameworkElement oContainingObject)
        {
            if (innerStoryboard != null)
                innerStoryboard.Stop(oContainingObject);
            else
                base.Stop(oContainingObject);
        }

        /// <summary>
        /// Führt einen Stop aus und released die Resourcen sowie entfernt
        /// die Event Listener.
        /// </summary>
        public void StopAndDispose()
        {
            // Cleared before Dispose, so stopping this way never invokes the callback, unlike a
            // plain Dispose.
            CompleteCallback = null;
            if (innerStoryboard != null)
                innerStoryboard.Stop();
            else
                base.Stop();
            // Detaches the Completed handlers, so a later completion no longer reaches this
            // instance.
            Dispose();
        }

        /// <summary>
        /// Führt einen Stop aus und released die Resourcen sowie entfernt
        /// die Event Listener.
        /// </summary>
        /// <param name="containingObject">
        /// Das Objekt, auf dem die Storyboard gestoppt werden soll.
        /// </param>
        public void StopAndDispose(FrameworkContentElement containingObject)
        {
            CompleteCallback = null;
            if (innerStoryboard != null)
                innerStoryboard.Stop(containingObject);
            else
                base.Stop(containingObject);
            Dispose();
        }

        /// <summary>
        /// Führt einen Stop aus und released die Resourcen sowie entfernt
        /// die Event Listener.
        /// </summary>
        /// <param name="containingObject">
        /// Das Objekt, auf dem die Storyboard gestoppt werden soll.
        /// </param>
        public void StopAndDispose(FrameworkElement containingObject)
        {
            CompleteCallback = null;
            if (innerStoryboard != null)
                innerStoryboard.Stop(containingObject);
            else
                base.Stop(containingObject);
            Dispose();
        }

        #endregion

        #region Callbacks.

        /// <summary>
        /// Callback wird auf dem Storyboard Completed Event gehört.
        /// </summary>
        /// <param name="sender">
        /// Sender Objekt.
        /// </param>
        /// <param name="eventArgs">
        /// Argumente.
        /// </param>
        private void CallbackStoryboard_Completed(object sender, System.EventArgs eventArgs)
        {
            // Wurde ein CompleteCallback angegeben dann diesen nach
            // Abschluss der Storyboard Animation ausführen.
            if (CompleteCallback != null)
            {
                // The flag is set before the call. If the callback itself disposes this
                // storyboard, Dispose sees the flag and skips a second invocation. After this
                // handler, auto-dispose detaches everything, so a second Begin no longer reports
                // completion.
                callbackExecuted = true;
                CompleteCallback();
            }

            // Automatische Disposal falls erforderlich.
            if (AutoDisposeAfterComplete)
                Dispose();
        }

        /// <summary>
        /// Callback wird auf dem Storyboard Completed Event gehört.
        /// </summary>
        /// <param name="sender">
        /// Sender Objekt.
        /// </param>
        /// <param name="eventArgs">
        /// Argumente.
        /// </param>
        private void InnerStoryboard_Completed(object sender, System.EventArgs eventArgs)
        {
            // Wurde ein CompleteCallback angegeben dann diesen nach
            // Abschluss der Storyboard Animation ausführen.
            if (CompleteCallback != null)
            {
                // Raised by the inner storyboard, which is the only one hooked when an inner
                // storyboard exists. The rules are the same as for the base handler.
                callbackExecuted = true;
                CompleteCallback();
            }

            // Automatische Disposal falls erforderlich.
            if (AutoDisposeAfterComplete)
                Dispose();
        }

        /// <summary>
        /// Gibt Resourcen frei.
        /// </summary>
        /// <param name="bDisposing">
        /// Gibt an ob ebenfalls die managed Resourcen ebenfalls frei
        /// gegegeben werden sollen.
        /// </param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Guards against running twice, so the callback fires at most once through Dispose.
            if (!Disposed)
            {
                // With false, the instance is only marked as disposed. Handlers stay attached and
                // the callback is not invoked.
                if (bDisposing)
                {
                    // Callback freigeben.
                    Completed -= CallbackStoryboard_Completed;

                    // Removing the own handler above is harmless when it was never attached. The
                    // inner handler is only attached when an inner storyboard exists.
                    if (innerStoryboard != null)
                    {
                        innerStoryboard.Completed -= InnerStoryboard_Completed;
                        // From here on, Begin and Stop fall back to the base storyboard.
                        innerStoryboard = null;
                    }


                    // Disposing before completion still runs the callback once, so it runs on
                    // either completion or disposal, whichever comes first.
                    if (!callbackExecuted && CompleteCallback != null)
                        CompleteCallback();

                    // Dropping the reference prevents any later invocation.
                    CompleteCallback = null;
                }
                Disposed = true;
            }
        }

        #endregion
    }
}
