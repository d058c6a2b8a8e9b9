/*
 * Pages that can be tracked; the tracker remembers the last one as context for later actions and
 * dialogs.
 */
namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    public enum UiPage
    {
        SignIn,
        AppSelection,
        About,
        GeneralSettings
    }
}
