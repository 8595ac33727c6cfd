/*
 * Runs a command only when its CanExecute check allows it.
 */
using System.Windows.Input;

namespace Talsara.Extensions
{
    public static class ICommandExtensions
    {
        public static void ExecuteIfPossible(this ICommand command, object argument = null)
        {
            // A null command is silently ignored instead of throwing.
            if (command == null)
                return;

            if (command.CanExecute(argument))
                command.Execute(argument);
        }
    }
}
