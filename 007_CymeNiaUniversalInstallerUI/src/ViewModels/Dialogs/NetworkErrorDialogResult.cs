/*
 * Choice from a network error dialog; the default is Cancel.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    public enum NetworkErrorDialogResult
    {
        Cancel,
        Retry
    }
}
