/*
 * Installs and removes applications through msiexec. InstallApplicationsAsync walks the list in
 * order and calls InstallApplicationAsync for each item. It then sorts the item into an installed
 * list or a failed list by its result. The same two lists are passed into each per-application
 * call, so every progress report shows the running tally. Each install checks disk space, installs
 * prerequisites when they are needed, downloads the installer to a temp file, runs msiexec with a
 * verbose log, and deletes the temp file on every exit path. An uninstall runs msiexec between an
 * application-specific custom action and, on failure, that action's revert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    /// <summary>
    /// Installs applications one after another through Windows Installer, each with its own log
    /// in the local application data folder, and removes them by product code.
    /// </summary>
    [UsedImplicitly]
    public class ApplicationInstallationService : IApplicationInstallationService
    {
        private const string MsiExec = "msiexec.exe";
        private const string InstallArgumentsFormat = "/i \"{0}\" /qb /l*v \"{1}\"";
        /// <summary>
        /// {0} is the product code read from the product info viewer, inserted unquoted; /x removes
        /// that product.
        /// </summary>
        private const string UninstallArgumentsFormat = "/x {0} /qb";
        /// <summary>
        /// msiexec exit codes: 0 is success and 1602 means the user cancelled; the install switch
        /// treats any other value as an error.
        /// </summary>
        private const int SuccessExitCode = 0;
        private const int UserExitExitCode = 1602;

        private readonly IPrerequisitesInstallationService _prerequisitesInstallationService;
        private readonly IAppInstallationDiskSpaceManager _appInstallationDiskSpaceManager;
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILauncher _launcher;
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;
        private readonly IAppUninstallCommandFactory _appUninstallCommandFactory;
        /// <summary>
        /// GetInstalledApplicationVersion picks one checker per application by matching its
        /// SupportedApplication.
        /// </summary>
        private readonly IEnumerable<IApplicationInstalledChecker> _applicationInstalledCheckers;

        public ApplicationInstallationService(IPrerequisitesInstallationService prerequisitesInstallationService,
                                              IAppInstallationDiskSpaceManager appInstallationDiskSpaceManager,
                                              IFileDownloadManager fileDownloadManager,
                                              ILauncher launcher,
                                              IEnvironmentInfoService environmentInfoService,
                                              IProductCodeInfoViewer productCodeInfoViewer,
                                              IAppUninstallCommandFactory appUninstallCommandFactory,
                                              IEnumerable<IApplicationInstalledChecker> applicationInstalledCheckers)
        {
            _prerequisitesInstallationService = prerequisitesInstallationService;
            _appInstallationDiskSpaceManager = appInstallationDiskSpaceManager;
            _fileDownloadManager = fileDownloadManager;
            _launcher = launcher;
            _environmentInfoService = environmentInfoService;
            _productCodeInfoViewer = productCodeInfoViewer;
            _appUninstallCommandFactory = appUninstallCommandFactory;
            _applicationInstalledCheckers = applicationInstalledCheckers;
        }

        /// <summary>
        /// In the given order; a failure does not stop the rest. A user cancel counts as failed.
        /// </summary>
        public async Task<ApplicationsInstallationResult> InstallApplicationsAsync(IReadOnlyCollection<IApplicationController> applications, IProgress<ApplicationsInstallationProgress> progressHandler)
        {
            // These lists are handed to each InstallApplicationAsync call, so its progress
            // snapshots include the results of earlier applications.
            var installedApplications = new List<IApplicationController>();
            var failedToInstallApplications = new List<IApplicationController>();

            foreach (var application in applications)
            {
                // Each install is awaited before the next starts, so installs never overlap. While
                // its own progress is reported, the current application is in neither list.
                var installationInfo = await InstallApplicationAsync(application, installedApplications, failedToInstallApplications, progressHandler);
                // Only Success counts as installed; UserExit and Error both land in the failed
                // list.
                if (installationInfo.InstallationResult == ApplicationInstallationResult.Success)
                {
                    installedApplications.Add(application);
                }
                else
                {
                    failedToInstallApplications.Add(application);
                }
            }

            return new ApplicationsInstallationResult(installedApplications, failedToInstallApplications);
        }

        public OperationResult<Version> GetInstalledApplicationVersion(IApplicationController application)
        {
            // Single throws InvalidOperationException if no checker, or more than one, matches the
            // application's SupportedApplication.
            return _applicationInstalledCheckers.Single(c => c.Application == application.SupportedApplication).TryGetInstalledVersion();
        }

        /// <summary>
        /// The application's custom action runs first and is reverted when msiexec fails.
        /// </summary>
        public async Task<bool> UninstallApplicationAsync(IApplicationController application)
        {
            // Runs before msiexec; if Create or Execute throws, the exception propagates and
            // msiexec is never started.
            var customAction = _appUninstallCommandFactory.Create(application.SupportedApplication);
            customAction.Execute();

            var productInfo = _productCodeInfoViewer.GetProductInfo(application.Name);
            // ExecuteFile returns only with the exit code, so it runs on a pool thread to keep the
            // caller free while msiexec works.
            var exitCode = await Task.Run(() => _launcher.ExecuteFile(MsiExec, string.Format(UninstallArgumentsFormat, productInfo.ProductCode), false, true, true));
            // Here 1602 has no special case: a user cancel of the uninstall counts as a failure
            // and reverts the custom action.
            if (exitCode == SuccessExitCode)
            {
                return true;
            }

            LoggerContext.Current.LogWarning($"Failed to uninstall {application.Name}. Exit code = {exitCode}");
            // Revert runs only on the failure path; a successful uninstall keeps the custom
            // action's effects.
            customAction.Revert();
            return false;
        }

        /// <summary>
        /// Free space, then the SQL Server prerequisites, then download and install. Every report
        /// is a new snapshot holding copies of the lists as they are at that moment.
        /// </summary>
        private async Task<ApplicationInstallationInfo> InstallApplicationAsync(IApplicationController application,
                                                                                IReadOnlyCollection<IApplicationController> installedApplications,
                                                                                IReadOnlyCollection<IApplicationController> failedToInstallApplications,
                                                                                IProgress<ApplicationsInstallationProgress> progressHandler)
        {
            // Nothing is reported before the version is known, because every progress report
            // carries the version.
            var versionResult = application.GetAvailableVersion();
            if (!versionResult.IsSuccessful)
            {
                LoggerContext.Current.LogWarning($"No version of {application.Name} to install.");
                return ApplicationInstallationInfo.CreateUnsuccessful(application);
            }

            var version = versionResult.Result;
            // Local function capturing application and version. ToList copies the shared lists, so
            // a later Add by the caller does not change a report already sent.
            void ReportProgress(ApplicationInstallationState state, int downloadPercentage = 0, bool isDownloadingPaused = false)
            {
                progressHandler.Report(new ApplicationsInstallationProgress(installedApplications.ToList(), failedToInstallApplications.ToList(),
                                                                            application, version, state, downloadPercentage, isDownloadingPaused));
            }

            // A shortage here returns before any prerequisite or download work starts.
            var freeSpaceCheckResult = _appInstallationDiskSpaceManager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallApp(application.SupportedApplication);
            if (freeSpaceCheckResult.IsFreeSpaceOnDriveBelowLimit)
            {
                LoggerContext.Current.LogWarning($"Not enough free space on {freeSpaceCheckResult.DriveName} to install {application.Name}: {freeSpaceCheckResult.RequiredFreeSpace} bytes needed.");
                return ApplicationInstallationInfo.CreateUnsuccessful(application);
            }

            // Only this application is checked, so only its own prerequisites are installed. Their
            // progress goes to an empty handler, so meanwhile the user sees just the Installing
            // state.
            if (_prerequisitesInstallationService.CheckIfShouldInstallPrerequisites(new[] { application }, out var prerequisites))
            {
                ReportProgress(ApplicationInstallationState.Installing);
                var prerequisitesResult = await _prerequisitesInstallationService.InstallPrerequisitesAsync(prerequisites, new Progress<ThirdPartiesInstallationProgress>(p => { }), false);
                // One Failed prerequisite fails the whole application; any other status lets it
                // continue.
                if (prerequisitesResult.PrerequisiteInstallationInfos.Any(p => p.InstallationStatus == ThirdPartiesInstallationStatus.Failed))
                {
                    LoggerContext.Current.LogWarning($"Failed to install the prerequisites of {application.Name}.");
                    return ApplicationInstallationInfo.CreateUnsuccessful(application);
                }
            }

            // Random temp name that keeps the extension of the URL path. Example: .../setup.msi
            // gives something like k3j2h1a0.q9z.msi.
            var installerFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + Path.GetExtension(version.InstallUri.LocalPath));
            // The finally block deletes the temp file on every return, including failed downloads
            // and installs. File.Delete does nothing when the file was never created.
            try
            {
                ReportProgress(ApplicationInstallationState.Downloading);
                var downloadOperationResult = await _fileDownloadManager.CreateDownloadAsync(version.InstallUri, installerFilePath);
                if (!downloadOperationResult.IsSuccessful)
                {
                    LoggerContext.Current.LogWarning($"Failed to start downloading {application.Name} from {version.InstallUri}.");
                    return ApplicationInstallationInfo.CreateUnsuccessful(application);
                }

                // The download operation is disposed before msiexec starts, so its handlers stop
                // reporting once installing begins.
                using (var downloadOperation = downloadOperationResult.Result)
                {
                    // Progress events carry a percentage. State events re-report the operation's
                    // current percentage and set the paused flag only for PausedNoNetwork, so any
                    // other state shows as not paused.
                    downloadOperation.DownloadingProgressChanged += (sender, e) => ReportProgress(ApplicationInstallationState.Downloading, e.ProgressPercentage);
                    downloadOperation.DownloadingStateChanged += (sender, e) =>
                        ReportProgress(ApplicationInstallationState.Downloading, downloadOperation.ProgressPercentage, e.NewState == DownloadingState.PausedNoNetwork);

                    var downloadResult = await downloadOperation.StartAsync();
                    // Any DownloadResult other than Completed ends this application as
                    // unsuccessful; the finally block still removes a partial file.
                    if (downloadResult != DownloadResult.Completed)
                    {
                        LoggerContext.Current.LogWarning($"Failed to download {application.Name}: {downloadResult}.");
                        return ApplicationInstallationInfo.CreateUnsuccessful(application);
                    }
                }

                ReportProgress(ApplicationInstallationState.Installing);
                // The log file name comes from the application, and the file is placed in the
                // local application data folder.
                var logFilePath = Path.Combine(_environmentInfoService.ApplicationDataLocalDirectory, application.InstallationLogFileName);
                var exitCode = await Task.Run(() => _launcher.ExecuteFile(MsiExec, string.Format(InstallArgumentsFormat, installerFilePath, logFilePath), false, true, true));
                // 0 maps to success and 1602 to a user cancel, which the caller counts as failed;
                // anything else is logged and unsuccessful.
                switch (exitCode)
                {
                    case SuccessExitCode:
                        return ApplicationInstallationInfo.CreateSuccessful(application);
                    case UserExitExitCode:
                        return ApplicationInstallationInfo.CreateUserCanceled(application);
                    default:
                        LoggerContext.Current.LogWarning($"Failed to install {application.Name}. Exit code = {exitCode}");
                        return ApplicationInstallationInfo.CreateUnsuccessful(application);
                }
            }
            finally
            {
                File.Delete(installerFilePath);
            }
        }
    }
}
