using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Talsara.Wpf.Extensions;

namespace Talsara.Wpf.AttachedCommandBehaviour
{
    /// <summary>
    /// Die Klasse dient dazu, Ereignisse und entsprechende Anweisungen
    /// miteinander zu verbinden.
    /// Die verbindung kann aus einem WPF-Commands oder aus einer normalen Action bestehen.
    /// Desweiteren kann die Ausführung auf eine bestimmte Taste beschränkt werden, sofern
    /// das Event einen KeyEventHandler verwendet.
    /// </summary>
    public class CommandBehaviorBinding : IDisposable
    {
        #region Fields.

        private Action<object> action;
        private ICommand command;
        private bool disposed;
        private KeyEventHandler keyHandler;

        /// <summary>
        /// Replaced by whichever of Action or Command was assigned last. Only that one runs.
        /// </summary>
        private IExecutionStrategy strategy;

        #endregion

        #region Methods.

        /// <summary>
        /// Bindet das angegebene Event des Eigentümers an dieses Binding,
        /// sodass beim Auslösen Execute() aufgerufen wird.
        /// </summary>
        /// <param name="owner">
        /// Das Element zu dem CommandBehaviorBinding angehängt wurde.
        /// </param>
        /// <param name="eventName">
        /// Der Eventname z.B. KeyDown (optional).
        /// </param>
        public void BindEvent(DependencyObject owner, String eventName = null)
        {
            // Prüfen ob kein Event Name angegeben wurde.
            if (String.IsNullOrEmpty(eventName) && String.IsNullOrEmpty(EventName))
                return;

            // Zu registrierenden Event.
            if (!String.IsNullOrEmpty(eventName))
                EventName = eventName;

            // Event Owner.
            Owner = owner;

            // Event auswählen.
            Event = Owner.GetType().GetEvent(EventName, BindingFlags.Public | BindingFlags.Instance);

            // Fehlgeschlagen wenn Event nicht bekannt ist.
            if (Event == null)
                throw new InvalidOperationException(String.Format("Could not resolve event name {0}", EventName));

            // Handler auswählen.
            EventHandler = EventHandlerGenerator.CreateDelegate(Event.EventHandlerType,
                typeof(CommandBehaviorBinding).GetMethod("Execute", BindingFlags.Public | BindingFlags.Instance), this);

            // Ist eine Taste angegeben und handelt es sich um einen KeyEventHandler,
            // wird ein eigener Handler registriert, der die Taste prüft.
            if (Key != Key.None && EventHandler.GetType() == typeof(KeyEventHandler))
            {
                // Only when a Key is set and the event's handler type is exactly KeyEventHandler.
                // The generated handler is then not attached directly but called from Handle for
                // the matching key only.
                keyHandler = Handle;
                Event.AddEventHandler(Owner, keyHandler);
            }
            else
            {
                Event.AddEventHandler(Owner, EventHandler);
            }
            

            // Rebinding makes Dispose detach again.
            disposed = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// BindEvent finds this method by the name "Execute" through reflection. Renaming it or
        /// adding an overload breaks binding.
        /// </summary>
        public void Execute()
        {
            // With neither Action nor Command assigned, only a console message is written.
            if (strategy != null)
                strategy.Execute(CommandParameter);
            else
                Console.WriteLine("Kein Befehl zum ausführen gefunden. (EventName={0})", EventName);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposed)
                return;

            if (disposeManaged)
            {
                // Removing a handler that was never attached has no effect, so both removals are
                // done regardless of which path BindEvent took.
                Event.RemoveEventHandler(Owner, EventHandler);
                if (keyHandler != null)
                    Event.RemoveEventHandler(Owner, keyHandler);
                disposed = true;
            }
            disposed = true;
        }

        /// <summary>
        /// Setzt den Fokus im Fokusbereich auf das gefundene Eingabeelement des Elements.
        /// </summary>
        /// <param name="element">Element, dessen Fokus verschoben werden soll.</param>
        private static void UnfocusElement(FrameworkElement element)
        {
            // The element chosen by GetFirst receives focus within its own focus scope.
            var control = element.GetFirst<IInputElement>(ListSortDirection.Descending) as DependencyObject;

            if (control != null)
            {
                var scope = FocusManager.GetFocusScope(control);

                FocusManager.SetFocusedElement(scope, control as IInputElement);
            }
        }

        private void Handle(object sender, KeyEventArgs args)
        {
            if (args.Key == Key)
            {
                // Ends in Execute through the generated delegate. Any other key is ignored
                // entirely.
                EventHandler.DynamicInvoke(sender, args);

                // AutoUnfocus only takes effect on this key path, and only after the command or
                // action has run.
                var element = Owner as FrameworkElement;

                if (element != null)
                    if (AutoUnfocus)
                        UnfocusElement(element);
            }
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Action die ausgeführt werden soll wenn ein Event ausgelöst wird.
        /// </summary>
        public Action<object> Action
        {
            get { return action; }
            set
            {
                action = value;
                // Even a null Action installs this strategy and replaces any Command strategy.
                strategy = new ActionExecutionStrategy {Behavior = this};
            }
        }

        /// <summary>
        /// Der Focus wird nach der angegebenen Taste (Keyboardinput) verschoben.
        /// Beispiel: Der Usercontrol Focus wird gelöst wenn der User die Enter-Taste drückt.
        /// </summary>
        public Boolean AutoUnfocus { get; set; }

        /// <summary>
        /// Der Bezeichner des Commands.
        /// </summary>
        public ICommand Command
        {
            get { return command; }
            set
            {
                command = value;
                // Even a null Command installs this strategy and replaces any Action strategy.
                strategy = new CommandExecutionStrategy {Behavior = this};
            }
        }

        /// <summary>
        /// Ein Parameter der an den Command oder Callback weitergegeben werden soll.
        /// </summary>
        public object CommandParameter { get; set; }

        /// <summary>
        /// Gibt zurück ob die Instanz CommandBehaviorBinding disposed ist.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Das Event welches registriert werden soll.
        /// </summary>
        public EventInfo Event { get; private set; }


        /// <summary>
        /// Der Event Handler welcher die Ereignisse entgegennimmt.
        /// </summary>
        public Delegate EventHandler { get; private set; }

        /// <summary>
        /// Der Eventname.
        /// </summary>
        public String EventName { get; private set; }

        /// <summary>
        /// Der Keyobjekt welches überwacht werden soll.
        /// Wird nur bei einem KeyEventHandler ausgewertet.
        /// </summary>
        public Key Key { get; set; }

        /// <summary>
        /// Der Eigentümer von der CommandBehaviorBinding zugeordnet wird.
        /// </summary>
        public DependencyObject Owner { get; private set; }

        #endregion
    }
}
