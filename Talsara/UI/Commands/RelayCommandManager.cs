using System;
using System.Collections.Generic;
using System.Linq;

namespace Talsara.UI.Commands
{
    /// <summary>
    ///     RelayCommandManager.
    /// </summary>
    public static class RelayCommandManager
    {
        /// <summary>
        ///     Lock object.
        /// </summary>
        private static readonly object _lock = new Object();

        /// <summary>
        ///     Registered command list.
        /// </summary>
        private static readonly List<RelayCommand> _registeredRelayCommandsList = new List<RelayCommand>();

        /// <summary>
        ///     Global RequerySuggested event handler.
        /// </summary>
        private static EventHandler _requerySuggested;

        /// <summary>
        /// RequerySuggested.
        /// </summary>
        public static event EventHandler RequerySuggested
        {
            add
            {
                // A handler that is already present is not added again, so a second subscription
                // by the same command or view does not raise the event twice. The check and the
                // add run outside the lock.
                if (_requerySuggested == null || (_requerySuggested != null && !_requerySuggested.GetInvocationList().Contains(value)))
                {
                    _requerySuggested += value;
                }
            }
            remove
            {
                // If the handler is not present, removing it has no effect.
                _requerySuggested -= value;
            }
        }

        /// <summary> 
        /// Command count.
        /// </summary>
        public static Int32 CommandCount
        {
            get
            {
                lock (_lock)
                {
                    return _registeredRelayCommandsList.Count;
                }
            }
        }
        /// <summary>
        ///     Raises the RequerySuggested event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs" /> instance containing the event data.</param>
        /// <returns>
        ///     Void.
        /// </returns>
        public static void OnRequerySuggested(object sender, System.EventArgs args)
        {
            // The field is read twice, so a handler removed by another thread in between can leave
            // this null at the call.
            if (_requerySuggested != null) { _requerySuggested(sender, args); }
        }

        /// <summary>
        ///     Registers the command.
        /// </summary>
        /// <param name="command">The command.</param>
        internal static void Register(RelayCommand command)
        {
            lock (_lock)
            {
                _registeredRelayCommandsList.Add(command);
            }
        }

        /// <summary>
        ///     Unregisters the command.
        /// </summary>
        /// <param name="target">The command.</param>
        public static void Unregister(object target)
        {
            if (target != null)
            {
                lock (_lock)
                {
                    // The matches are copied to an array first because removing items from a List
                    // while enumerating it throws.
                    RelayCommand[] commandsToUnregister =
                        _registeredRelayCommandsList.Where(
                        relayCommand =>
                        (relayCommand.ExecuteTarget != null && relayCommand.ExecuteTarget.Equals(target)) ||
                        (relayCommand.CanExecuteTarget != null && relayCommand.CanExecuteTarget.Equals(target))).ToArray();

                    foreach (RelayCommand command in commandsToUnregister)
                    {
                        // The command is disposed before it is removed, so its delegates are
                        // released even if other code still holds the command.
                        command.Dispose();
                        _registeredRelayCommandsList.Remove(command);
                    }
                }
            }
        }
    }
}
