/*
 * Dialogs that can be tracked; the tracker maps each to a view path and display name.
 */
namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    public enum UiDialog
    {
        Installation,
        Uninstallation,
        NeedHelp
    }
}
