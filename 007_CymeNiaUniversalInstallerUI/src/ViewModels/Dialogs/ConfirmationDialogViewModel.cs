/*
 * Shows a yes/no question. OnShowing takes the message from the showing parameter as a string and
 * exposes it for binding, and the two commands close the dialog with Confirmed or Rejected.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Wpf.Dialogs;
using Prism.Commands;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    [UsedImplicitly]
    public class ConfirmationDialogViewModel : DialogViewModel<ConfirmationResult>
    {
        private string _confirmationMessage;
        public string ConfirmationMessage
        {
            get => _confirmationMessage;
            private set => SetProperty(ref _confirmationMessage, value);
        }

        public ICommand OkCommand { get; }

        public ICommand RejectCommand { get; }

        public ConfirmationDialogViewModel()
        {
            OkCommand = new DelegateCommand(() => CloseDialog(ConfirmationResult.Confirmed));
            RejectCommand = new DelegateCommand(() => CloseDialog(ConfirmationResult.Rejected));
        }

        protected override void OnShowing(object showingParameter)
        {
            // A parameter of any other type throws InvalidCastException, and null leaves the
            // message null. The message is set before base.OnShowing runs.
            ConfirmationMessage = (string)showingParameter;
            base.OnShowing(showingParameter);
        }
    }
}
