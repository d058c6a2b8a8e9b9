/*
 * Choice from a restart prompt; the default is RestartLater.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.Dialogs
{
    public enum RequestRestartDialogResult
    {
        RestartLater,
        RestartNow
    }
}
