/*
 * Uninstalls the Way2Call dialer driver by downloading its installer archive and running the
 * Install.exe inside it. GetUninstallerConfig must be called before GetUninstallerBehavior,
 * because it picks the temp extraction folder and the installer path that the behavior receives.
 * The config's pre-action downloads the zip from the configured URL into a temp file and extracts
 * it to that folder. The post-action deletes both the folder and the zip, and Install.exe gets no
 * arguments.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Configuration;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class Way2CallDialerDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string InstallerExecutableName = "Install.exe";
        private const string X86Path = "x86";
        private const string X64Path = "x64";

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly IFileManager _fileManager;
        private readonly IThirdPartyInstallerUrlsConfiguration _thirdPartyInstallerUrlsConfiguration;

        /// <summary>
        /// CreateTempFolderForInstaller sets this field; it stays null until GetUninstallerConfig
        /// has run.
        /// </summary>
        private string _installerPath;
        private string _extractionArchivePath;
        private string _downloadedArchivePath;

        public Way2CallDialerDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker,
            ILauncher launcher,
            IFileDownloadManager fileDownloadManager,
            IFileManager fileManager,
            IThirdPartyInstallerUrlsConfiguration thirdPartyInstallerUrlsConfiguration)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _fileDownloadManager = fileDownloadManager;
            _fileManager = fileManager;
            _thirdPartyInstallerUrlsConfiguration = thirdPartyInstallerUrlsConfiguration;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            CreateTempFolderForInstaller();

            // A pre-action returns false here when the download or its start fails, and true after
            // extraction.
            Func<Task<bool>>[] preActions = { DownloadInstallerAsync };
            Action[] postActions = { RemoveTempFiles };

            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, string.Empty, preActions, postActions);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new UninstallFileUninstallerBehavior(_launcher, _installerPath);
        }

        private async Task<bool> DownloadInstallerAsync()
        {
            var installerUri = new Uri(_thirdPartyInstallerUrlsConfiguration.Way2CallDialerDriverUrl);

            // GetTempFileName creates an empty file here, and the download writes into it.
            _downloadedArchivePath = System.IO.Path.GetTempFileName();

            var downloadOperation = await _fileDownloadManager.CreateDownloadAsync(installerUri, _downloadedArchivePath);
            // A failed download returns false without extracting, so Install.exe is never placed,
            // and the temp zip stays until RemoveTempFiles runs.
            if (!downloadOperation.IsSuccessful)
            {
                return false;
            }

            var result = await downloadOperation.Result.StartAsync();
            if (result != DownloadResult.Completed)
            {
                return false;
            }

            // ExtractToDirectory creates the extraction folder itself.
            ZipFile.ExtractToDirectory(_downloadedArchivePath, _extractionArchivePath);
            return true;
        }

        private void CreateTempFolderForInstaller()
        {
            var pathTempDirectory = System.IO.Path.GetTempPath();
            // Only the path is computed here, and the GUID in its name keeps each run's folder
            // separate from earlier ones.
            _extractionArchivePath = System.IO.Path.Combine(pathTempDirectory, $"archive_{Guid.NewGuid()}");

            // The choice follows OS bitness rather than process bitness: on 64-bit Windows the
            // installer path becomes archive_<guid>\x64\Install.exe under the temp folder.
            var pathExtractedInstaller = System.IO.Path.Combine(Environment.Is64BitOperatingSystem ? X64Path : X86Path, InstallerExecutableName);

            _installerPath = System.IO.Path.Combine(_extractionArchivePath, pathExtractedInstaller);
        }

        private void RemoveTempFiles()
        {
            _fileManager.DeleteDirectory(_extractionArchivePath, true);
            _fileManager.DeleteFile(_downloadedArchivePath);
        }
    }
}
