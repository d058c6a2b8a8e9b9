/*
 * Region names for view navigation; each constant's value is its own identifier through nameof, so
 * renaming a constant also changes the region name used at runtime.
 */
namespace CymeNia.UniversalInstaller.UI
{
    public static class UniversalInstallerRegions
    {
        public const string TitleBarRegion = nameof(TitleBarRegion);
        public const string ContentRegion = nameof(ContentRegion);
        public const string SettingsRegion = nameof(SettingsRegion);
        public const string InstallationRegion = nameof(InstallationRegion);
        public const string ApplicationModificationRegion = nameof(ApplicationModificationRegion);
    }
}
