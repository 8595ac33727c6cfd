namespace Talsara.Wpf.AttachedCommandBehaviour
{
    /// <summary>
    /// What a <see cref="CommandBehaviorBinding"/> runs when its event fires.
    /// </summary>
    public interface IExecutionStrategy
    {
        CommandBehaviorBinding Behavior { get; set; }

        void Execute(object parameter);
    }

    /// <summary>
    /// Runs the binding's Command when it can execute.
    /// </summary>
    public class CommandExecutionStrategy : IExecutionStrategy
    {
        public CommandBehaviorBinding Behavior { get; set; }

        public void Execute(object parameter)
        {
            var command = Behavior.Command;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }

    /// <summary>
    /// Runs the binding's Action.
    /// </summary>
    public class ActionExecutionStrategy : IExecutionStrategy
    {
        public CommandBehaviorBinding Behavior { get; set; }

        public void Execute(object parameter)
        {
            var action = Behavior.Action;
            if (action != null)
                action(parameter);
        }
    }
}
