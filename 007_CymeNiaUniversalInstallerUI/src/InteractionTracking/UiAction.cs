/*
 * User actions that can be reported; each needs an entry in the tracker's display-name table or
 * tracking it throws.
 */
namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    public enum UiAction
    {
        SignIn,
        InstallApplication,
        UninstallApplication,
        SwitchLanguage,
        SwitchLanguageOnLogin,
        SendReport,
        SendCrashReport
    }
}
