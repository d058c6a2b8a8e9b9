using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using System.IO;

namespace CymeNia.Deployment.Updater
{
    [UsedImplicitly]
    public sealed class UpdateInstaller : IUpdateInstaller
    {
        private const string UpdateInstallationUtilityPath = "UpdateInstallationUtility/CymeNia.Deployment.Updater.Utility.exe";

        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly IEnvironmentInfoService _environmentInfoService;

        public UpdateInstaller(ILauncher launcher,
            IFileManager fileManager,
            IEnvironmentInfoService environmentInfoService)
        {
            _launcher = launcher;
            _fileManager = fileManager;
            _environmentInfoService = environmentInfoService;
        }

        /// <summary>
        /// Copies the update installation utility to a new file under the downloads
        /// directory in order to avoid locking files under any particular application's directory.
        /// 
        /// Launches this new file with the necessary arguments for the utility.
        /// </summary>
        /// <returns>
        /// Whether the launch attempt succeeded. This method does not guarantee that the update
        /// installation itself succeeded.
        /// </returns>
        public bool StartUpdateInstallation(
            string downloadsDirectory,
            string applicationName,
            string applicationRegistryKey,
            string updaterPath,
            string updaterArguments)
        {
            // The utility is found relative to the running application's directory.
            var utilityPath = Path.Combine(Path.GetDirectoryName(_environmentInfoService.ApplicationPath),
                UpdateInstallationUtilityPath);
            // The random segment keeps each copy distinct, so a copy still running or awaiting
            // deletion from an earlier update is not overwritten.
            var fileName = $"{applicationName}.{Path.GetRandomFileName()}.exe";
            var newFilePath = Path.Combine(downloadsDirectory, fileName);

            // Overwrite is set so an existing file at the target path never stops the copy.
            _fileManager.CopyFile(utilityPath, newFilePath, true);
            // The copy may still be running at exit, so it is removed at the next reboot.
            _fileManager.MarkFileForDeletionAfterReboot(newFilePath);

            // The first three values are quoted so paths with spaces stay single arguments;
            // updaterArguments is passed as is and must already be quoted.
            var arguments = $@"""{applicationName}"" ""{applicationRegistryKey}"" ""{updaterPath}"" {updaterArguments}";
            return _launcher.LaunchFile(newFilePath, arguments, false, true);
        }
    }
}
