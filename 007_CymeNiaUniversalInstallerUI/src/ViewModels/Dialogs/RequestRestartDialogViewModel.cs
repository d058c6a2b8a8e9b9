/*
 * Asks whether to restart. Each of the two commands closes the dialog with its own result,
 * RestartLater or RestartNow, and the caller acts on that result.
 */
using CymeNia.Wpf.Dialogs;
using Prism.Commands;
using System.Windows.Input;
using CymeNia.Common.Annotations;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    [UsedImplicitly]
    public class RequestRestartDialogViewModel : DialogViewModel<RequestRestartDialogResult>
    {
        public ICommand RestartLaterCommand { get; }

        public ICommand RestartNowCommand { get; }

        public RequestRestartDialogViewModel()
        {
            // Neither command is given a CanExecute delegate, so both can always run.
            RestartLaterCommand = new DelegateCommand(RestartLater);
            RestartNowCommand = new DelegateCommand(RestartNow);
        }

        private void RestartLater()
        {
            CloseDialog(RequestRestartDialogResult.RestartLater);
        }

        private void RestartNow()
        {
            CloseDialog(RequestRestartDialogResult.RestartNow);
        }
    }
}
