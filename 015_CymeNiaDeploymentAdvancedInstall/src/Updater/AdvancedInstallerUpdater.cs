/*
 * Drives an external updater executable and the download manager to check for, download and
 * install application updates. The constructor treats the app as deployed only when both the
 * updater and its INI config exist, and then reads the installed version from that config. A check
 * runs the updater with "/justcheck" and waits up to a timeout for its exit code. When updates are
 * reported, the version fields of the update-info INI file decide the new version and whether it
 * is critical. Downloads go to a "Critical update" or "Update" subfolder of the configured
 * downloads folder, and their progress and state events are re-raised as this class's own events.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.Threading;
using CymeNia.Deployment.AdvancedInstaller.Configuration;

namespace CymeNia.Deployment.AdvancedInstaller.Updater
{
    /// <summary>
    /// Provides a mechanism to install application updates using advance installer utility
    /// </summary>
    [UsedImplicitly]
    public class AdvancedInstallerUpdater : IAdvancedInstallerUpdater
    {
        #region Fields

        /// <summary>
        /// Milliseconds, as passed to Task.Delay: the check run gets 15 seconds before it is
        /// reported as unsuccessful.
        /// </summary>
        private const int ExecutionTimeout = 15000;
        private const string CheckUpdaterArguments = "/justcheck";
        private const string UpdateUpdaterArguments = "/silentall";
        private const string CriticalUpdateUpdaterArguments = "/silentcritical";
        private const string UpdateConfigurationUrlSwitch = "-url";
        private const string ReducedGuiSwitch = "-reducedgui";

        /// <summary>
        /// Updater exit code that means updates exist; any other exit code reads as a successful
        /// check with no update.
        /// </summary>
        private const int UpdatesFound = 0;

        private readonly IAdvancedInstallerUpdaterConfiguration _configuration;
        private readonly IIniFileReader _iniFileReader;
        private readonly IFileManager _fileManager;
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILauncher _launcher;

        #endregion

        #region Constructor

        /// <summary>
        /// Provides a mechanism to install application updates using advance installer utility
        /// </summary>
        /// <param name="configuration">AdvancedInstaller Updater configuration</param>
        /// <param name="iniFileReader">Ini files reader</param>
        /// <param name="fileManager">File manager</param>
        /// <param name="fileDownloadManager">File download manager</param>
        /// <param name="launcher">File launcher</param>
        public AdvancedInstallerUpdater(
            IAdvancedInstallerUpdaterConfiguration configuration,
            IIniFileReader iniFileReader,
            IFileManager fileManager,
            IFileDownloadManager fileDownloadManager,
            ILauncher launcher)
        {
            _configuration = configuration;
            _iniFileReader = iniFileReader;
            _fileManager = fileManager;
            _fileDownloadManager = fileDownloadManager;
            _launcher = launcher;

            // Both files must exist; if either is missing the instance is treated as not deployed.
            IsNetworkDeployed = _fileManager.FileExists(_configuration.UpdaterPath) && _fileManager.FileExists(_configuration.UpdaterConfigPath);

            if (IsNetworkDeployed)
            {
                // Read only when deployed, so InstalledApplicationVersion stays null otherwise; an
                // unparseable config version makes the constructor throw.
                InstalledApplicationVersion = GetInstalledApplicationVersionFromConfig();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the application is deployed
        /// </summary>
        public bool IsNetworkDeployed
        {
            // Get-only, so the value fixed in the constructor holds for the object's lifetime.
            get;
        }

        /// <summary>
        /// Indicates the current version of the application
        /// </summary>
        public Version InstalledApplicationVersion
        {
            get;
        }

        /// <summary>
        /// Occurs when the progress of downloading is updated on the API
        /// </summary>
        public event EventHandler<DownloadingProgressChangedEventArgs> DownloadingProgressChanged;

        /// <summary>
        /// Occurs when the download state has changed on the API
        /// </summary>
        public event EventHandler<DownloadingStateChangedEventArgs> DownloadingStateChanged;
        #endregion

        #region Public Methods

        /// <summary>
        /// Indicates if there are new updates available
        /// </summary>
        /// <param name="updateConfigurationUri">Indicates the location of the update configuration file</param>
        /// <returns>OperationResult with the update info</returns>
        public async Task<OperationResult<ApplicationUpdateInfo>> CheckForUpdateAsync(Uri updateConfigurationUri = null)
        {
            // Runs the updater process and waits for its exit code or the timeout, whichever comes
            // first.
            var hasNewerUpdate = await CheckIfHasUpdateAsync(updateConfigurationUri);

            if (!hasNewerUpdate.IsSuccessful)
            {
                // Reached when the process could not start, threw, or timed out.
                return OperationResult<ApplicationUpdateInfo>.CreateUnsuccessful();
            }

            if (!hasNewerUpdate.Result)
            {
                // The ApplicationUpdateInfo is returned through an implicit conversion to
                // OperationResult, as in the final return.
                return ApplicationUpdateInfo.CreateUpdateNotAvailable();
            }

            // Can throw if the info file is missing or holds a bad version; since this method is
            // async, that faults the returned task.
            return GetApplicationUpdateInfo();
        }

        /// <summary>
        /// Indicates if the update is already downloaded
        /// </summary>
        /// <param name="installerUri">indicates the direction where the installer is located</param>
        /// <param name="installerVersion">Version of the installer to check</param>
        /// <param name="isCritical">Indicates whether the update is critical or not</param>
        public Task<bool> CheckForUpdateDownloaded(Uri installerUri, Version installerVersion, bool isCritical)
        {
            // Only computes the path and creates no folder; it matches the path
            // DownloadUpdateAsync writes to for the same URI and flag.
            var downloadingFolder = GetDownloadingFolder(isCritical);
            var fileName = GetInstallerFileName(installerUri);
            var fullFileName = Path.Combine(downloadingFolder, fileName);
            return Task.FromResult(IsUpdateDownloaded(fullFileName, installerVersion));
        }

        /// <summary>
        /// Install the available update on da background
        /// </summary>
        /// <param name="isCritical">Indicates whether the update to install must be critical or not</param>
        /// <param name="updateConfigurationUri">Indicates the location of the update configuration file</param>
        /// <returns>True if the installation was succesful. False otherwise</returns>
        public Task<bool> StartUpdateAsync(bool isCritical, Uri updateConfigurationUri)
        {
            try
            {
                LoggerContext.Current.Log("AdvancedInstaller installing update...");
                // The launcher runs synchronously here, so the returned task is already complete.
                return Task.FromResult(isCritical ? InstallCriticalUpdate(updateConfigurationUri) : InstallUpdate(updateConfigurationUri));
            }
            catch (Exception e)
            {
                // Exceptions the extension marks as not catchable propagate; all others are logged
                // and give false.
                if(!e.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("AdvancedInstaller cannot update the application", e);

                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Downloads updates from the specified uri
        /// </summary>
        /// <param name="installerUri">Indicates the direction where the installer is located</param>
        /// <param name="isCritical">Indicates whether the update to download must be critical or not</param>
        public async Task<DownloadResult> DownloadUpdateAsync(Uri installerUri, bool isCritical = false)
        {
            // The folder is created before the download is attempted, so it exists even if
            // creation of the download fails.
            var downloadingFolder = CreateDownloadingFolder(isCritical);
            var fileName = GetInstallerFileName(installerUri);
            var downloadToCreateResult = await _fileDownloadManager.CreateDownloadAsync(installerUri, Path.Combine(downloadingFolder, fileName));

            // A download that cannot be created returns Failed without creating handlers, though
            // the target folder has already been created.
            if (!downloadToCreateResult.IsSuccessful)
            {
                return DownloadResult.Failed;
            }

            var downloadingOperation = downloadToCreateResult.Result;

            // Handlers stay attached only while StartAsync runs and are removed once it returns
            // normally.
            downloadingOperation.DownloadingProgressChanged += DownloadingOperationOnDownloadingProgressChanged;
            downloadingOperation.DownloadingStateChanged += DownloadingOperationOnDownloadingStateChanged;
            LoggerContext.Current.Log($"AdvancedInstaller downloading update from {installerUri}");
            var result = await downloadingOperation.StartAsync();
            downloadingOperation.DownloadingProgressChanged -= DownloadingOperationOnDownloadingProgressChanged;
            downloadingOperation.DownloadingStateChanged -= DownloadingOperationOnDownloadingStateChanged;
            LoggerContext.Current.Log($"AdvancedInstaller update download result: {result}");

            return result;
        }

        #endregion

        #region Private Methods

        private void DownloadingOperationOnDownloadingProgressChanged(object sender, DownloadingProgressChangedEventArgs e)
        {
            // Re-raised with this updater as the sender instead of the download operation.
            DownloadingProgressChanged.RaiseEvent(this, e);
        }

        private void DownloadingOperationOnDownloadingStateChanged(object sender, DownloadingStateChangedEventArgs e)
        {
            DownloadingStateChanged.RaiseEvent(this, e);
        }

        private bool InstallUpdate(Uri updateConfigurationUri = null)
        {
            // Without a URI the arguments are "/silentall -reducedgui"; with one, " -url" and the
            // quoted escaped URI are appended.
            var updaterArguments = $"{UpdateUpdaterArguments} {ReducedGuiSwitch}";

            if (updateConfigurationUri != null)
            {
                updaterArguments += $" {UpdateConfigurationUrlSwitch} \"{EscapeArgument(updateConfigurationUri)}\"";
            }

            return _launcher.LaunchFile(_configuration.UpdaterPath, updaterArguments, false, true);
        }

        private bool InstallCriticalUpdate(Uri updateConfigurationUri = null)
        {
            // Same shape as InstallUpdate but starts with "/silentcritical".
            var updaterArguments = $"{CriticalUpdateUpdaterArguments} {ReducedGuiSwitch}";

            if (updateConfigurationUri != null)
            {
                updaterArguments += $" {UpdateConfigurationUrlSwitch} \"{EscapeArgument(updateConfigurationUri)}\"";
            }

            return _launcher.LaunchFile(_configuration.UpdaterPath, updaterArguments, false, true);
        }

        private ApplicationUpdateInfo GetApplicationUpdateInfo()
        {
            // The info file is read only after the check reported updates; if it is absent a plain
            // Exception is thrown.
            if (!_fileManager.FileExists(_configuration.UpdateInfoPath))
            {
                throw new Exception($"{_configuration.UpdateInfoPath} file does not exist. This file must be downloaded by Advanced Installer Updater.");
            }

            // Read from section "Critical Update", key "Version"; an empty or missing value keeps
            // 0.0.0.0.
            var criticalProductVersion = _iniFileReader.ReadValue(_configuration.UpdateInfoPath, "Critical Update", "Version");
            var criticalUpdateVersion = new Version(0, 0, 0, 0);

            // A non-empty value that fails to parse is rejected rather than treated as no critical
            // update.
            if (!string.IsNullOrEmpty(criticalProductVersion) && !Version.TryParse(criticalProductVersion, out criticalUpdateVersion))
            {
                throw new ArgumentException($"Server update configuration file is invalid. The version of the product cannot be \"{criticalProductVersion}\"");
            }

            // Read from section "Update", key "Version"; this is the version reported as
            // available.
            var updateProductVersion = _iniFileReader.ReadValue(_configuration.UpdateInfoPath, "Update", "Version");
            var updateUpdateVersion = new Version(0, 0, 0, 0);

            if (!string.IsNullOrEmpty(updateProductVersion) && !Version.TryParse(updateProductVersion, out updateUpdateVersion))
            {
                throw new ArgumentException($"Server update configuration file is invalid. The version of the product cannot be \"{updateProductVersion}\"");
            }

            var isCritical = InstalledApplicationVersion < criticalUpdateVersion;

            LoggerContext.Current.Log($"New update founded: {updateUpdateVersion}; Critical: {isCritical}");
            return ApplicationUpdateInfo.CreateUpdateAvailable(isCritical, updateUpdateVersion);
        }

        private Version GetInstalledApplicationVersionFromConfig()
        {
            // Read from section "General", key "ApplicationVersion"; a null or empty value fails
            // TryParse and throws.
            var productVersion = _iniFileReader.ReadValue(_configuration.UpdaterConfigPath, "General", "ApplicationVersion");

            Version version;
            if (!Version.TryParse(productVersion, out version))
            {
                throw new ArgumentException($"Application update configuration file is invalid. The version of the product cannot be \"{productVersion}\"");
            }

            return version;
        }

        private Task<OperationResult<bool>> CheckIfHasUpdateAsync(Uri updateConfigurationUri = null)
        {
            try
            {
                var arguments = CheckUpdaterArguments;
                if (updateConfigurationUri != null)
                {
                    arguments += $" {UpdateConfigurationUrlSwitch} \"{EscapeArgument(updateConfigurationUri)}\"";
                }
                var info = new ProcessStartInfo { FileName = _configuration.UpdaterPath, Arguments = arguments };

                // Completed by whichever comes first, process exit or timeout; TrySetResult lets
                // only the first one win.
                var checkTaskCompletionSource = new TaskCompletionSource<OperationResult<bool>>();

                // EnableRaisingEvents is required for Exited to be raised.
                var process = new Process { StartInfo = info, EnableRaisingEvents = true };
                process.Exited += (sender, e) =>
                {
                    // The bool is converted implicitly to OperationResult<bool>; exit code 0 gives
                    // true and any other code gives false.
                    checkTaskCompletionSource.TrySetResult(process.ExitCode == UpdatesFound);
                };

                // Process.Start returns false when no new process was started.
                if (!process.Start())
                {
                    LoggerContext.Current.LogWarning("Failed to start process to check for update.");
                    return Task.FromResult(OperationResult<bool>.CreateUnsuccessful());
                }

                // The timer only completes the task as unsuccessful and logs; the continuation is
                // not awaited.
                Task.Delay(ExecutionTimeout).ContinueWith(t =>
                {
                    if (checkTaskCompletionSource.TrySetResult(OperationResult<bool>.CreateUnsuccessful()))
                    {
                        LoggerContext.Current.LogWarning("Failed to check for updates: timeout.");
                    }
                }).Forget();

                // Returned before the process finishes; callers await the exit or the timeout.
                return checkTaskCompletionSource.Task;
            }
            catch (Exception e)
            {
                if (!e.IsCatchableExceptionType())
                {
                    throw;
                }

                LoggerContext.Current.LogError("Failed to check for updates", e);

                return Task.FromResult(OperationResult<bool>.CreateUnsuccessful());
            }
        }

        /// <summary>
        /// Uri.ToString gives the unescaped form, which can contain a double quote; turning it into
        /// %22 keeps it from closing the quoted -url argument.
        /// </summary>
        private static string EscapeArgument(Uri uri)
        {
            return uri.ToString().Replace("\"", "%22");
        }

        private string CreateDownloadingFolder(bool isCritical)
        {
            var downloadingFolder = GetDownloadingFolder(isCritical);
            // Creates the folder only when it is missing, so repeated downloads reuse it.
            if (!_fileManager.DirectoryExists(downloadingFolder))
            {
                _fileManager.CreateDirectory(downloadingFolder);
            }
            return downloadingFolder;
        }

        private string GetDownloadingFolder(bool isCritical)
        {
            // With DownloadsFolder "D:\Dl" and a critical update, this gives "D:\Dl\Critical
            // update"; otherwise "D:\Dl\Update".
            return Path.Combine(_iniFileReader.ReadValue(_configuration.UpdaterConfigPath, "General", "DownloadsFolder"), isCritical ? "Critical update" : "Update");
        }

        private static string GetInstallerFileName(Uri installerUri)
        {
            // Takes the last segment of the URI path, so a path ending in "/files/App.msi" gives
            // "App.msi".
            return Path.GetFileName(installerUri.LocalPath);
        }

        private bool IsUpdateDownloaded(string fileName, Version version)
        {
            if (!_fileManager.FileExists(fileName))
            {
                return false;
            }

            // Reads the version resource of the file on disk.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);

            return fileVersionInfo.ProductVersion == version.ToString();
        }
        #endregion
    }
}
