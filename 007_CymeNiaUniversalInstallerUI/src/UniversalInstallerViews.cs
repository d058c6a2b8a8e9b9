/*
 * Names the views used as navigation and dialog targets, with each value produced by nameof from
 * its own constant. For example, ApplicationsSelectionView holds the text
 * ApplicationsSelectionView, so renaming a constant changes the string a view is looked up by.
 */
namespace CymeNia.UniversalInstaller.UI
{
    /// <summary>
    /// View names the view models navigate to and show as dialogs; each equals its constant name,
    /// so a view is registered under its class name.
    /// </summary>
    public static class UniversalInstallerViews
    {
        public const string ApplicationsSelectionView = nameof(ApplicationsSelectionView);
        public const string SettingsView = nameof(SettingsView);
        public const string GeneralSettingsView = nameof(GeneralSettingsView);
        /// <summary>
        /// None of the names ending in DialogView is registered with a region in
        /// CompositionRoot.RegisterUi, while every other name here matches a view registered with a
        /// region there.
        /// </summary>
        public const string NeedHelpDialogView = nameof(NeedHelpDialogView);
        public const string InstallationDialogView = nameof(InstallationDialogView);
        public const string ConsentView = nameof(ConsentView);
        public const string DriversToInstallSelectionView = nameof(DriversToInstallSelectionView);
        public const string DriversInstallationView = nameof(DriversInstallationView);
        public const string ApplicationsInstallationView = nameof(ApplicationsInstallationView);
        public const string InstallationResultView = nameof(InstallationResultView);
        public const string ModifyApplicationDialogView = nameof(ModifyApplicationDialogView);
        public const string ModifyApplicationMainView = nameof(ModifyApplicationMainView);
        public const string DriversToUninstallSelectionView = nameof(DriversToUninstallSelectionView);
        public const string DriversUninstallationView = nameof(DriversUninstallationView);
        public const string DriversUninstallationResultView = nameof(DriversUninstallationResultView);
        public const string ConfirmationDialogView = nameof(ConfirmationDialogView);
        public const string NetworkErrorDialogView = nameof(NetworkErrorDialogView);
        public const string UninstallDialogView = nameof(UninstallDialogView);
    }
}
