/*
 * Runs one third-party installation end to end and reports each stage through IProgress.
 * DownloadAndInstallAsync returns early if the installed-check passes. Otherwise it starts the
 * pre-setup actions, downloads into a temp file (optionally retrying the start) and waits for the
 * actions. The IInstallerBehavior then turns the download into a launchable file and arguments,
 * the file is run, and exit code 0 counts as success. Temp files are removed in a finally block
 * whatever the launch outcome.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.Installers
{
    public sealed class Installer : IInstaller
    {
        /// <summary>
        /// Retries of the download start wait 4 s each and number at most 60, so a start that keeps
        /// failing gives up after about 240 s of waiting plus call time.
        /// </summary>
        private const int AttemptStartDownloadIntervalInMilliseconds = 4_000;
        private const int MaxStartDownloadAttemptsCount = 60;

        private readonly InstallerConfig _installerConfig;
        private readonly IInstallerBehavior _installerBehavior;
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly ILauncher _launcher;

        public Installer(InstallerConfig installerConfig, IInstallerBehavior installerBehavior, IFileDownloadManager fileDownloadManager, ILauncher launcher)
        {
            _installerConfig = installerConfig;
            _installerBehavior = installerBehavior;
            _fileDownloadManager = fileDownloadManager;
            _launcher = launcher;
        }

        public bool CheckIfInstalled() => _installerConfig.CheckInstalled();

        public async Task<InstallationStatus> DownloadAndInstallAsync(IProgress<InstallationProgress> progress, bool shouldRetryStartDownload = false)
        {
            progress.Report(new InstallationProgress(InstallationState.Preparing));

            // If the installed-check throws, the error is only logged and installation proceeds as
            // if nothing were installed.
            try
            {
                if (_installerConfig.CheckInstalled())
                {
                    progress.Report(new InstallationProgress(InstallationState.Completed));
                    return InstallationStatus.Succeeded;
                }
            }
            catch (Exception exception) when (exception.IsCatchableExceptionType())
            {
                LoggerContext.Current.LogWarning("Failed to check if installed.", exception);
            }

            LoggerContext.Current.Log("---Executing pre-setup actions...");
            // Started without await, so the actions run alongside the download; their result is
            // checked only after the download has completed.
            Task<bool> executePreSetupActionsTask = ExecutePreSetupActionsAsync();

            // Path.GetTempFileName creates an empty, uniquely named .tmp file on disk; its path is
            // the download target and later the input to the behavior.
            string tempFileName = Path.GetTempFileName();

            LoggerContext.Current.Log("---Downloading installer...");
            OperationResult<IDownloadOperation> downloadOperationResult = await TryStartDownloadAsync(_installerConfig.InstallationFileUri, tempFileName, shouldRetryStartDownload);
            if (!downloadOperationResult.IsSuccessful)
            {
                progress.Report(new InstallationProgress(InstallationState.Failed));
                LoggerContext.Current.LogWarning("---Failed to start downloading of the installer.");
                return InstallationStatus.NoInternetConnection;
            }

            IDownloadOperation downloadOperation = downloadOperationResult.Result;
            progress.Report(new InstallationProgress(InstallationState.Downloading, downloadOperation));
            DownloadResult downloadResult = await downloadOperation.StartAsync();
            // Any result other than Completed is reported as NoInternetConnection.
            if (downloadResult != DownloadResult.Completed)
            {
                LoggerContext.Current.LogWarning("---Failed to download installer.");
                return InstallationStatus.NoInternetConnection;
            }

            progress.Report(new InstallationProgress(InstallationState.Installing));

            bool isPreSetupExecutedSuccessfully = await executePreSetupActionsTask;
            if (!isPreSetupExecutedSuccessfully)
            {
                progress.Report(new InstallationProgress(InstallationState.Failed));
                LoggerContext.Current.LogWarning("---Failed to execute pre-setup actions.");
                return InstallationStatus.Failed;
            }

            try
            {
                // PrepareDownloadedFile must run before PrepareArguments, because the archive
                // behavior only knows the extraction folder that replaces the argument placeholder
                // after it has extracted.
                string launchingFilePath = _installerBehavior.PrepareDownloadedFile(tempFileName);
                string arguments = _installerBehavior.PrepareArguments(_installerConfig.Arguments);

                // The launcher blocks until the installer exits, so it runs on a thread-pool
                // thread to keep the caller free.
                int? exitCode = await Task.Run(() => _launcher.ExecuteFile(path: launchingFilePath,
                    args: arguments,
                    isAsynchronously: false,
                    shouldWaitForExit: true,
                    inheritConsole: true));

                // A null exit code counts as failure, just like any non-zero code.
                bool isInstalled = exitCode == 0;
                progress.Report(new InstallationProgress(isInstalled ? InstallationState.Completed : InstallationState.Failed));

                if (isInstalled)
                {
                    LoggerContext.Current.Log("---Installation completed successfully.");
                }
                else
                {
                    LoggerContext.Current.LogWarning($"---Installation failed. Exit code = {exitCode}");
                }

                return isInstalled ? InstallationStatus.Succeeded : InstallationStatus.Failed;
            }
            finally
            {
                try
                {
                    // The temp file may already be gone, because the single-file behavior moves it
                    // to a new name.
                    if (File.Exists(tempFileName))
                    {
                        File.Delete(tempFileName);
                    }

                    // Cleanup errors are swallowed so that they cannot replace the status returned
                    // from the try block.
                    _installerBehavior.RemoveTemporaryFiles();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Runs the actions one at a time in list order and stops at the first one that returns
        /// false; an empty list yields true. An exception from an action faults the task and
        /// surfaces where DownloadAndInstallAsync awaits it.
        /// </summary>
        private async Task<bool> ExecutePreSetupActionsAsync()
        {
            foreach (Func<Task<bool>> preSetupAction in _installerConfig.PreSetupActions)
            {
                bool actionIsSucceeded = await preSetupAction();
                if (!actionIsSucceeded)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Always makes one attempt. Only when that attempt fails and shouldRetry is set does it
        /// try up to MaxStartDownloadAttemptsCount more times. The last result is returned either
        /// way, so after 61 failed calls the caller sees that final failure.
        /// </summary>
        private async Task<OperationResult<IDownloadOperation>> TryStartDownloadAsync(Uri installationUri, string tempFile, bool shouldRetry)
        {
            OperationResult<IDownloadOperation> downloadOperationResult = await _fileDownloadManager.CreateDownloadAsync(installationUri, tempFile);
            if (downloadOperationResult.IsSuccessful || !shouldRetry)
            {
                return downloadOperationResult;
            }

            for (int startDownloadAttemptsCount = 0; startDownloadAttemptsCount < MaxStartDownloadAttemptsCount; startDownloadAttemptsCount++)
            {
                await Task.Delay(AttemptStartDownloadIntervalInMilliseconds);

                downloadOperationResult = await _fileDownloadManager.CreateDownloadAsync(installationUri, tempFile);
                if (downloadOperationResult.IsSuccessful)
                {
                    break;
                }
            }

            return downloadOperationResult;
        }
    }
}
