using System;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Deployment.AdvancedInstaller.Updater;

namespace CymeNia.Deployment.AdvancedInstaller
{
    /// <summary>
    /// Provides all details for performing Advanced Installer application deployment.
    /// </summary>
    [UsedImplicitly]
    public class AdvancedInstallerApplicationDeploymentManager : IApplicationDeploymentManager
    {
        #region Fields

        private readonly IAdvancedInstallerUpdater _advancedInstallerUpdater;

        #endregion

        /// <summary>
        /// Create a new instance of AdvancedInstallerApplicationDeploymentManager.
        /// </summary>
        /// <param name="advancedInstallerUpdater">MSI Updater.</param>
        public AdvancedInstallerApplicationDeploymentManager(IAdvancedInstallerUpdater advancedInstallerUpdater)
        {
            _advancedInstallerUpdater = advancedInstallerUpdater;
        }

        /// <summary>
        /// Gets a value indicating whether the application is deployed using the Advanced Installer updater.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Boolean"/> value indiciating whether the application was deployed using the Advanced Installer updater.
        /// </returns>
        public bool IsNetworkDeployed
        {
            get
            {
                // Fixed when the updater is constructed; files created or removed afterwards do
                // not change it.
                return _advancedInstallerUpdater.IsNetworkDeployed;
            }
        }

        /// <summary>
        /// Gets the current version of the application.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Version"/> object indicating the version of the application currently installed.
        /// </returns>
        public Version CurrentVersion
        {
            get
            {
                // Null when the application is not network deployed, since the version is only
                // read in that case.
                return _advancedInstallerUpdater.InstalledApplicationVersion;
            }
        }

        /// <summary>
        /// Checks whether new updates are available.
        /// </summary>
        public Task<OperationResult<ApplicationUpdateInfo>> CheckForUpdateAsync()
        {
            // Uses the updater's default update configuration location, since no URI is passed.
            return _advancedInstallerUpdater.CheckForUpdateAsync();
        }

        /// <summary>
        /// Invokes the updater to install the latest version.
        /// </summary>
        /// <param name="isCritical">Indicates whether the update to install must be critical or not</param>
        public Task<bool> StartUpdateAsync(bool isCritical = false)
        {
            // No configuration URI is passed, so the updater uses the location in its own
            // configuration file.
            return _advancedInstallerUpdater.StartUpdateAsync(isCritical);
        }
    }
}
