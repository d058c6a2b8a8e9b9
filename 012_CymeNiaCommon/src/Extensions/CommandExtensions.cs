/*
 * Executes a command only if CanExecute allows the same parameter, returning true when it ran and
 * false otherwise.
 */
using System.Windows.Input;

namespace CymeNia.Common.Extensions
{
    public static class CommandExtensions
    {
        public static bool TryExecute(this ICommand command, object parameter = null)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
                return true;
            }

            return false;
        }
    }
}
