using System;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.DownloadManagement;

namespace CymeNia.Deployment.AdvancedInstaller.Updater
{
    /// <summary>
    /// Provides the interface needed to work with the AdvancedInstallerUpdater
    /// </summary>
    public interface IAdvancedInstallerUpdater
    {
        /// <summary>
        /// Gets a value indicating whether the application is deployed
        /// </summary>
        bool IsNetworkDeployed { get; }

        /// <summary>
        /// Indicates the current version of the application
        /// </summary>
        Version InstalledApplicationVersion { get; }

        /// <summary>
        /// Occurs when the progress of downloading is updated on the API
        /// </summary>
        event EventHandler<DownloadingProgressChangedEventArgs> DownloadingProgressChanged;

        /// <summary>
        /// Occurs when the download state has changed on the API
        /// </summary>
        event EventHandler<DownloadingStateChangedEventArgs> DownloadingStateChanged;

        /// <summary>
        /// Indicates if there are new updates available
        /// </summary>
        /// <param name="updateConfigurationUri">Indicates the location of the update configuration file</param>
        /// <returns>OperationResult with the update info</returns>
        Task<OperationResult<ApplicationUpdateInfo>> CheckForUpdateAsync(Uri updateConfigurationUri = null);

        /// <summary>
        /// Indicates if the update is already downloaded
        /// </summary>
        /// <param name="installerUri">indicates the direction where the installer is located</param>
        /// <param name="installerVersion">Version of the installer to check</param>
        /// <param name="isCritical">Indicates whether the update is critical or not</param>
        /// <returns>A task that can be awaited to know if the update is downloaded or not</returns>
        Task<bool> CheckForUpdateDownloaded(Uri installerUri, Version installerVersion, bool isCritical = false);

        /// <summary>
        /// Install the available update on the backgroung
        /// </summary>
        /// <param name="isCritical">Indicates whether the update to install must be critical or not</param>
        /// <param name="updateConfigurationUri">Indicates the location of the update configuration file</param>
        /// <returns>True if the installation was succesful. False otherwise</returns>
        Task<bool> StartUpdateAsync(bool isCritical = false, Uri updateConfigurationUri = null);

        /// <summary>
        /// Downloads updates from the specified uri
        /// </summary>
        /// <param name="installerUri">Indicates the direction where the installer is located</param>
        /// <param name="isCritical">Indicates whether the update to download must be critical or not</param>
        /// <returns>DownloadResult with the status of the operation</returns>
        Task<DownloadResult> DownloadUpdateAsync(Uri installerUri, bool isCritical = false);
    }
}
