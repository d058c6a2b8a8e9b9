/*
 * Choice from the critical error dialog; the default is Cancel.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.Reporting
{
    public enum CriticalErrorDialogResult
    {
        Cancel,
        Restart
    }
}
