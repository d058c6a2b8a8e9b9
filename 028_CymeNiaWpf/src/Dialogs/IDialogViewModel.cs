/*
 * Lifecycle contract for dialog view models, in a generic form that returns a result and a plain
 * form. Both receive the showing parameter, a callback that closes the dialog and a shell. They
 * are then told of loading, of closing through a DialogClosingCanceler, and of the close itself.
 */
using CymeNia.Wpf.Shell;

namespace CymeNia.Wpf.Dialogs
{
    public interface IDialogViewModel<TResult>
    {
        bool CanBeDismissed { get; }

        void OnShowing(
            object showingParameter,
            System.Action<DialogResult<TResult>> closeDialog,
            IShell dialogShell);

        void OnLoaded();

        void OnClosing(DialogClosingCanceler dialogClosingCanceler);

        void OnClosed();
    }

    public interface IDialogViewModel
    {
        bool CanBeDismissed { get; }

        void OnShowing(
            object showingParameter,
            System.Action closeDialog,
            IShell dialogShell);

        void OnLoaded();

        void OnClosing(DialogClosingCanceler dialogClosingCanceler);

        void OnClosed();
    }
}
