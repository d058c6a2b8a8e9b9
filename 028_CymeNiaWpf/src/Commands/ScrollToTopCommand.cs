/*
 * Command that scrolls the ScrollViewer passed as its command parameter back to the top.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace CymeNia.Wpf.Commands
{
    public class ScrollToTopCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Any other parameter, including null, makes the cast yield null, so nothing scrolls.
            var scrollViewer = parameter as ScrollViewer;
            scrollViewer?.ScrollToTop();
        }
    }
}
