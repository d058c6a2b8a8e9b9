using System;
using CymeNia.Wpf.Shell;

namespace CymeNia.Wpf.Dialogs
{
    /// <summary>
    /// Base of dialog view models without a result. OnShowing keeps the closeDialog callback that
    /// Close calls; the interface is implemented explicitly so the protected hooks can keep its names.
    /// </summary>
    public abstract class DialogViewModel : DialogViewModelBase, IDialogViewModel
    {
        private Action _closeDialog;

        public bool CanBeDismissed { get; protected set; } = true;

        void IDialogViewModel.OnShowing(object showingParameter, Action closeDialog, IShell dialogShell)
        {
            _closeDialog = closeDialog;
            OnShowing(showingParameter);
        }

        void IDialogViewModel.OnLoaded()
        {
        }

        void IDialogViewModel.OnClosing(DialogClosingCanceler dialogClosingCanceler)
        {
        }

        void IDialogViewModel.OnClosed()
        {
            OnClosed();
        }

        protected virtual void OnShowing(object showingParameter)
        {
        }

        protected virtual void OnClosed()
        {
        }

        protected void Close()
        {
            _closeDialog();
        }
    }

    /// <summary>
    /// Base of dialog view models that close with a TResult; CloseDialog hands it to the dialog
    /// service as a DialogResult.
    /// </summary>
    public abstract class DialogViewModel<TResult> : DialogViewModelBase, IDialogViewModel<TResult>
    {
        private Action<DialogResult<TResult>> _closeDialog;

        public bool CanBeDismissed { get; protected set; } = true;

        void IDialogViewModel<TResult>.OnShowing(object showingParameter, Action<DialogResult<TResult>> closeDialog, IShell dialogShell)
        {
            _closeDialog = closeDialog;
            OnShowing(showingParameter);
        }

        void IDialogViewModel<TResult>.OnLoaded()
        {
        }

        void IDialogViewModel<TResult>.OnClosing(DialogClosingCanceler dialogClosingCanceler)
        {
        }

        void IDialogViewModel<TResult>.OnClosed()
        {
        }

        protected virtual void OnShowing(object showingParameter)
        {
        }

        protected void CloseDialog(TResult result)
        {
            _closeDialog(DialogResult<TResult>.CreateWithResult(result));
        }
    }
}
