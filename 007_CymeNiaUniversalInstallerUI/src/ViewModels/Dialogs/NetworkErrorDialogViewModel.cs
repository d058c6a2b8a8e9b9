/*
 * Shows a network failure to the user. The caller passes a NetworkErrorDialogParameter when
 * showing the dialog, and OnShowing copies its two strings into bindable properties. The single
 * Retry command is the only way this class closes the dialog, with NetworkErrorDialogResult.Retry.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Wpf.Dialogs;
using Prism.Commands;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    /// <summary>
    /// Immutable pair of texts that is handed to NetworkErrorDialogViewModel as its showing
    /// parameter.
    /// </summary>
    public class NetworkErrorDialogParameter
    {
        public string ErrorDescription { get; }
        public string Message { get; }

        public NetworkErrorDialogParameter(string errorDescription, string message)
        {
            ErrorDescription = errorDescription;
            Message = message;
        }
    }

    [UsedImplicitly]
    public class NetworkErrorDialogViewModel : DialogViewModel<NetworkErrorDialogResult>
    {
        private string _errorDescription;
        public string ErrorDescription
        {
            get => _errorDescription;
            private set => SetProperty(ref _errorDescription, value);
        }

        private string _message;
        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public ICommand RetryCommand { get; }

        public NetworkErrorDialogViewModel()
        {
            RetryCommand = new DelegateCommand(() => CloseDialog(NetworkErrorDialogResult.Retry));
        }

        protected override void OnShowing(object showingParameter)
        {
            // A parameter of any other type throws InvalidCastException, and a null parameter
            // throws NullReferenceException on the next line.
            var value = (NetworkErrorDialogParameter)showingParameter;
            ErrorDescription = value.ErrorDescription;
            Message = value.Message;
        }
    }
}
