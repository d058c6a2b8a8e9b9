namespace CymeNia.Deployment.AdvancedInstaller.Configuration
{
    /// <summary>
    /// Provides the paths of the AdvancedInstaller Updater files
    /// </summary>
    public interface IAdvancedInstallerUpdaterConfiguration
    {
        /// <summary>
        /// Gets the path of the updater
        /// </summary>
        string UpdaterPath { get; }

        /// <summary>
        /// Gets the path of the updater configuration file
        /// </summary>
        string UpdaterConfigPath { get; }

        /// <summary>
        /// Gets the path of the updater information file
        /// </summary>
        string UpdateInfoPath { get; }
    }
}
