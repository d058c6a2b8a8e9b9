/*
 * Records a one-way request, made while a dialog is closing, to cancel that close.
 */
namespace CymeNia.Wpf.Dialogs
{
    public sealed class DialogClosingCanceler
    {
        public bool ShouldCancelDialogClosing { get; private set; }

        public void CancelDialogClosing()
        {
            ShouldCancelDialogClosing = true;
        }
    }
}
