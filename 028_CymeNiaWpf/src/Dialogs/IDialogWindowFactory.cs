/*
 * Builds the WPF Window that hosts a given dialog view.
 */
using System.Windows;

namespace CymeNia.Wpf.Dialogs
{
    public interface IDialogWindowFactory
    {
        Window CreateWindow(IDialogView dialogView);
    }
}
