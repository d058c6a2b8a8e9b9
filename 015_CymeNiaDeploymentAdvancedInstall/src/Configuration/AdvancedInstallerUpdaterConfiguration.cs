using CymeNia.Common.Annotations;

namespace CymeNia.Deployment.AdvancedInstaller.Configuration
{
    /// <summary>
    /// Provides the paths of the AdvancedInstaller Updater files
    /// </summary>
    [UsedImplicitly]
    public class AdvancedInstallerUpdaterConfiguration : IAdvancedInstallerUpdaterConfiguration
    {
        /// <summary>
        /// Gets the path of the updater
        /// </summary>
        public string UpdaterPath
        {
            get
            {
                // Read from application settings each time; changes to the settings take effect on
                // the next access.
                return Properties.Settings.Default.UpdaterPath;
            }
        }

        /// <summary>
        /// Gets the path of the updater configuration file
        /// </summary>
        public string UpdaterConfigPath
        {
            get
            {
                return Properties.Settings.Default.UpdaterConfigPath;
            }
        }

        /// <summary>
        /// Gets the path of the updater information file
        /// </summary>
        public string UpdateInfoPath
        {
            get
            {
                // This file is expected to be written by the updater tool during a check, not by
                // this application.
                return Properties.Settings.Default.UpdateInfoPath;
            }
        }
    }
}
