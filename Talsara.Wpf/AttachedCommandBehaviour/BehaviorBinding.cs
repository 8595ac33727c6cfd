/*
 * Each of the four dependency properties has a change callback. Action, Command and
 * CommandParameter copy the new value into a CommandBehaviorBinding created on first use. A new
 * Event name, like a new Owner, goes through ResetEventBinding, which drops the earlier event
 * binding and binds again only once both an owner and a non-empty event name are present. Owner
 * and Event may therefore be set in either order, and whichever comes second does the binding.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Talsara.Wpf.AttachedCommandBehaviour
{
    /// <summary>
    /// Binds an event of its owner to a Command or an Action. As a Freezable inside a
    /// <see cref="BehaviorBindingCollection"/> it takes part in the owner's data context, so
    /// Command and CommandParameter can be bound.
    /// </summary>
    public class BehaviorBinding : Freezable
    {
        public static readonly DependencyProperty ActionProperty = DependencyProperty.Register(
            "Action", typeof(Action<object>), typeof(BehaviorBinding), new PropertyMetadata(null, OnActionChanged));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(BehaviorBinding), new PropertyMetadata(null, OnCommandChanged));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(BehaviorBinding), new PropertyMetadata(null, OnCommandParameterChanged));

        public static readonly DependencyProperty EventProperty = DependencyProperty.Register(
            "Event", typeof(string), typeof(BehaviorBinding), new PropertyMetadata(null, OnEventChanged));

        /// <summary>
        /// Null until a callback or the owner first touches Behavior; read it only through that
        /// property.
        /// </summary>
        private CommandBehaviorBinding behavior;
        /// <summary>
        /// The element to bind to, kept apart from Behavior.Owner, which is the element last bound.
        /// </summary>
        private DependencyObject owner;

        public Action<object> Action
        {
            get { return (Action<object>)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string Event
        {
            get { return (string)GetValue(EventProperty); }
            set { SetValue(EventProperty, value); }
        }

        /// <summary>
        /// The element whose event is bound; setting it binds the event.
        /// </summary>
        public DependencyObject Owner
        {
            get { return owner; }
            set
            {
                owner = value;
                ResetEventBinding();
            }
        }

        internal CommandBehaviorBinding Behavior
        {
            // Created lazily so values set from XAML before any owner exists still have a place to
            // go.
            get { return behavior ?? (behavior = new CommandBehaviorBinding()); }
        }

        /// <summary>
        /// Freezable needs this factory to make copies; owner and behavior are plain fields, not
        /// dependency properties, so a copy starts without them.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorBinding();
        }

        private static void OnActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorBinding)d).Behavior.Action = (Action<object>)e.NewValue;
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorBinding)d).Behavior.Command = (ICommand)e.NewValue;
        }

        private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorBinding)d).Behavior.CommandParameter = e.NewValue;
        }

        /// <summary>
        /// Renaming the event, e.g. from MouseEnter to MouseLeave, disposes the old binding and,
        /// with an owner set, binds the new event.
        /// </summary>
        private static void OnEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorBinding)d).ResetEventBinding();
        }

        private void ResetEventBinding()
        {
            // Only a binding that was bound before has a handler to detach.
            if (Behavior.Owner != null && !Behavior.Disposed)
                Behavior.Dispose();

            // With no owner or an empty Event, the binding is left unbound.
            if (owner != null && !string.IsNullOrEmpty(Event))
                Behavior.BindEvent(owner, Event);
        }
    }
}
