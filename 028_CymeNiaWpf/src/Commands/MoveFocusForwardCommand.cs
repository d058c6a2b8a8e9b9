/*
 * Command that moves keyboard focus to the next element in tab order, starting from whichever
 * element has focus now.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CymeNia.Wpf.Commands
{
    public sealed class MoveFocusForwardCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // If the focused element is not a UIElement, or nothing has focus, the cast yields
            // null and Execute does nothing.
            var request = new TraversalRequest(FocusNavigationDirection.Next);
            (Keyboard.FocusedElement as UIElement)?.MoveFocus(request);
        }
    }
}
