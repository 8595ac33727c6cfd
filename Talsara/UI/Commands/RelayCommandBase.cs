using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Talsara.UI.Commands
{
    /// <summary>
    ///     RelayCommandBase
    ///     <para> A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The default return value for the CanExecute method is 'true'.</para>
    ///     This class and its derived classes can allow for usage of ICommand with delegates.
    ///     The RelayCommand and RelayCommand(T)
    ///     are two implementations of the ICommand interface. They are great MVVM helpers. Allowing you to define Execute and CanExecute methods without worrying about wapping your head around ICommand.
    ///     To use them you need to
    ///     1: Define a default property that returns a new instance of RelayCommand(T)
    ///     2: Set the relay commands Execute and CanExecute methods or have them defined in the constructor.
    ///     public ICommand SaveCommand = new RelayCommand(MyExecute, MyCanExecute);
    ///     3: Create a wrapper command that calls the relay command or call it as see fit.
    ///     void MyWrapperCommandExecute()
    ///     {
    ///     SaveCommand.Execute();
    ///     }
    /// </summary>
    public abstract class RelayCommandBase : ICommand, IDisposable
    {
        /// <summary>
        ///     CanExecuteChanged - Event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Subscribers are only forwarded when a CanExecute delegate exists; without one,
                // CanExecute is always true, so no requery notification is needed and the handler
                // is dropped.
                if (HasExecuteChecks) { RelayCommandManager.RequerySuggested += value; }
            }
            remove
            {
                // Removal checks the same flag as add, so a handler added while a delegate existed
                // stays subscribed once Dispose has cleared that delegate, because
                // HasExecuteChecks is then false.
                if (HasExecuteChecks) { RelayCommandManager.RequerySuggested -= value; }
            }
        }

        /// <summary>
        ///     Disposed Flag
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        ///     Relay Command basic implementation of Dispose
        /// </summary>
        public void Dispose() { Dispose(true); }

        /// <summary>
        /// CanExecute - Determines if the command is able to be executed in its current context.
        /// </summary>
        /// <param name="parameter"> Parameter - Bindable property from WPF.</param>
        /// <returns>True or False, dependent upon the CanExecute function passed in the constructor, defaults to true.</returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// HasExecuteChecks - is an object whose value is true when a CanExecute delegate was provided and false when none was defined.
        /// </summary>
        protected abstract bool HasExecuteChecks { get; }

        /// <summary>
        /// Execute - Invoke target method if can execute is present.
        /// </summary>
        /// <param name="parameter">Parameter - Bindable property from WPF.</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Target for the Execute delegate if present.
        /// </summary>
        internal abstract object ExecuteTarget { get; }

        /// <summary>
        /// Target for the CanExecute delegate if present.
        /// </summary>
        internal abstract object CanExecuteTarget { get; }

        /// <summary>
        ///     Dispose Method for Relay Command.
        /// </summary>
        /// <param name="disposeManaged">Flag to dispose the command.</param>
        protected virtual void Dispose(bool disposeManaged)
        {
            // Guards against repeated Dispose calls; derived overrides check the same flag before
            // clearing their delegates.
            if (Disposed) { return; }
            Disposed = true;
        }
    }

    /// <summary>
    ///     RelayCommand&lt; T &gt;
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DebuggerStepThrough]
    public class RelayCommand<T> : RelayCommandBase
    {
        #region Fields

        /// <summary>
        ///     Predicate - A predicate is a method that tests a condition bases on the passed object, and now null.
        /// </summary>
        private Predicate<T> canExecute;

        /// <summary>
        ///     RelayCommand&lt; T &gt; - Other DefaultValue
        /// </summary>
        private readonly T otherDefaultValue;

        /// <summary>
        ///     Action (Delegate) used by RelayCommand&lt; T &gt;
        /// </summary>
        private Action<T> execute;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="RelayCommand{T}" /> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="otherDefaultValue">
        ///     otherDefaultValue - A value used in place of a null parameter. Only use if
        ///     NEEDED!
        /// </param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null, T otherDefaultValue = default(T))
        {
            // Execute is required because Execute invokes it without a null check.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
            // Substituted for a null parameter in both CanExecute and Execute, so a null binding
            // value never reaches the delegates as null unless this value is itself null.
            this.otherDefaultValue = otherDefaultValue;
        }

        #endregion Constructors

        /// <summary>
        ///     CanExecute - If ran, will return true unless overriden.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>Defaults to TRUE if there is no CanExecute method defined.</returns>
        public sealed override bool CanExecute(object parameter)
        {
            // A null parameter becomes otherDefaultValue; any other value is cast to T directly,
            // so a parameter of the wrong type throws InvalidCastException here rather than
            // returning false.
            return canExecute != null ? canExecute(parameter == null ? otherDefaultValue : (T)parameter) : true;
        }

        /// <summary>
        ///     Execute - Will trigger EXECUTE for execute Action
        /// </summary>
        /// <param name="parameter"></param>
        public sealed override void Execute(object parameter)
        {
            // After Dispose the execute field is null, so calling Execute on a disposed command
            // throws NullReferenceException.
            execute(parameter == null ? otherDefaultValue : (T)parameter);
        }

        /// <summary>
        ///     ToString - Overriden custom RelayCommand output.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The catch falls back to the type name so that ToString never throws, for example
            // while a debugger is displaying the object.
            try
            {
                string target = execute != null ? execute.ToString() : "null";
                // Example output: for a method on a view model instance this gives
                // "MyViewModel-->System.Action`1[...]"; for a static method Target is null and the
                // left side is empty.
                object func = (execute != null) ? (execute.Target) : null;

                return String.Format("{0}-->{1}", func, target);
            }
            catch
            {
                return base.ToString();
            }
        }

        /// <summary>
        ///     Dispose Method for Relay Command.
        /// </summary>
        /// <param name="disposeManaged">Flag to dispose the command.</param>
        protected override void Dispose(bool disposeManaged)
        {
            // The base flag is checked first so that a second Dispose call does not repeat the
            // clearing.
            if (Disposed) { return; }
            if (disposeManaged)
            {
                // Releasing the delegates drops references to their targets, so the command no
                // longer keeps those objects alive.
                execute = null;
                canExecute = null;
            }
            base.Dispose(disposeManaged);
        }

        /// <summary>
        ///     Has Execute Checks - Returns true or false depending on if can execute has been defined.
        /// </summary>
        protected override bool HasExecuteChecks
        {
            get
            {
                // This becomes false after Dispose, which changes how CanExecuteChanged add and
                // remove behave from then on.
                return canExecute != null;
            }
        }

        #region Implementation of RelayCommandBase

        /// <summary>
        ///     Target for the Execute delegate if present.
        /// </summary>
        internal override object ExecuteTarget
        {
            get
            {
                // For a static method or a null delegate this returns null, and the manager then
                // never matches the command on this side.
                return execute != null ? execute.Target : null;
            }
        }

        /// <summary>
        ///     Target for the CanExecute delegate if present.
        /// </summary>
        internal override object CanExecuteTarget
        {
            get
            {
                return canExecute != null ? canExecute.Target : null;
            }
        }

        #endregion Implementation of RelayCommandBase
    }

    /// <summary>
    ///     RelayCommand.
    /// </summary>
    [DebuggerStepThrough]
    public class RelayCommand : RelayCommandBase
    {
        #region Fields

        /// <summary>
        ///     RelayCommand
        ///     <para> A command whose sole purpose is to relay its functionality to other objects by invoking delegates.</para>
        ///     The RelayCommand and RelayCommand(T)
        ///     are two implementations of the ICommand interface. They are great MVVM helpers. Allowing you to define Execute and CanExecute methods without worrying about wapping your head around ICommand.
        ///     To use them you need to
        ///     1: Define a default property that returns a new instance of RelayCommand(T)
        ///     2: Set the relay commands Execute and CanExecute methods or have them defined in the constructor.
        ///     public ICommand SaveCommand = new RelayCommand(MyExecute, MyCanExecute);
        ///     3: Create a wrapper command that calls the relay command or call it as see fit.
        ///     void MyWrapperCommandExecute()
        ///     {
        ///     SaveCommand.Execute();
        ///     }
        /// </summary>

        private Func<bool> canExecute;

        /// <summary>
        ///     Relay Command - Execute Action.
        /// </summary>

        private Action execute;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute Action delegate</param>
        /// <param name="canExecute">The can execute Func delegate</param>
        /// <exception cref="System.ArgumentNullException">execute</exception>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            // Execute invokes this delegate without a null check, so it must be present.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
            // Only the non-generic RelayCommand registers with the manager; RelayCommand<T> is
            // never added, so Unregister cannot dispose it.
            RelayCommandManager.Register(this);
        }

        #endregion Constructors

        #region Overrides of RelayCommandBase

        /// <summary>
        ///     CanExecute - If ran, will return true unless overriden.
        /// </summary>
        /// <param name="parameter">Bindable parameter.</param>
        /// <returns>
        ///     Defaults to TRUE if there is no CanExecute method defined.
        /// </returns>
        public sealed override bool CanExecute(object parameter)
        {
            // CanExecute is true when no predicate was given, and also after Dispose, because
            // Dispose clears the predicate.
            return canExecute == null || canExecute();
        }

        /// <summary>
        ///     Execute - Executes original constructor function.
        /// </summary>
        /// <param name="parameter">Bindable parameter.</param>
        public sealed override void Execute(object parameter)
        {
            // The parameter is ignored, and a disposed command throws NullReferenceException here.
            execute();
        }

        /// <summary>
        ///     ToString - Overriden custom RelayCommand output.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                string target = execute != null ? execute.ToString() : "null";
                object func = (execute != null) ? (execute.Target) : null;

                return String.Format("{0}-->{1}", func, target);
            }
            catch
            {
                return base.ToString();
            }
        }

        /// <summary>
        ///     Dispose Method for Relay Command.
        /// </summary>
        /// <param name="disposeManaged">Flag to dispose the command.</param>
        protected override void Dispose(bool disposeManaged)
        {
            // A second Dispose call leaves the state unchanged.
            if (Disposed) { return; }
            if (disposeManaged)
            {
                // The manager's list still holds this command until Unregister removes it;
                // clearing the delegates is what releases their targets.
                execute = null;
                canExecute = null;
            }
            base.Dispose(disposeManaged);
        }

        /// <summary>
        ///     Target for the Execute delegate if present.
        /// </summary>
        internal override object ExecuteTarget
        {
            get { return execute != null ? execute.Target : null; }
        }

        /// <summary>
        ///     Target for the CanExecute delegate if present.
        /// </summary>
        internal override object CanExecuteTarget
        {
            get { return canExecute != null ? canExecute.Target : null; }
        }

        /// <summary>
        ///     Has Execute Checks - Returns true or false depending on if can execute has been defined.
        /// </summary>
        protected override bool HasExecuteChecks
        {
            get
            {
                return canExecute != null;
            }
        }

        #endregion Overrides of RelayCommandBase
    }
}
