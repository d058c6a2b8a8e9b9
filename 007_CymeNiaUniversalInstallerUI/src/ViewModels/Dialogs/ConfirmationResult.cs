/*
 * Outcome of a confirmation dialog; the default value is Rejected.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    public enum ConfirmationResult
    {
        Rejected,
        Confirmed
    }
}
