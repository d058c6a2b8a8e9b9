/*
 * Supplies the Epson TM-T20 driver's uninstall settings: a config with the installed check and the
 * switches "/uninstall /s", and a behavior that runs the driver's setup.exe from Program Files.
 * The installed check is passed as a delegate, so it is evaluated whenever the consumer calls it,
 * not when the config is built. The setup path is resolved on each GetUninstallerBehavior call.
 */
using System;
using System.IO;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class EpsonReceiptPrinterDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string Silent = "/s";
        private const string Uninstall = "/uninstall";

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        public EpsonReceiptPrinterDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker,
            ILauncher launcher,
            IFileManager fileManager)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _fileManager = fileManager;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            var arguments = string.Format("{0} {1}", Uninstall, Silent);

            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, arguments);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            var uninstallerPath = GetUninstallerFilePath();

            return new UninstallFileUninstallerBehavior(_launcher, uninstallerPath);
        }

        private string GetUninstallerFilePath()
        {
            // ProgramW6432 is null on 32-bit Windows; then only the x86-folder path is tried.
            var envProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            var envProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            const string pathAfterProgramFiles = @"EPSON\EPSON Advanced Printer Driver 5\TM-T20\setup.exe";

            var pathProgramFiles = envProgramFiles != null ? Path.Combine(envProgramFiles, pathAfterProgramFiles) : null;
            var pathProgramFilesX86 = Path.Combine(envProgramFilesX86, pathAfterProgramFiles);

            // The x86 folder is checked before the native one.
            if (_fileManager.FileExists(pathProgramFilesX86))
            {
                return pathProgramFilesX86;
            }

            // When neither file exists, null is handed to UninstallFileUninstallerBehavior as the
            // uninstaller path.
            return _fileManager.FileExists(pathProgramFiles) ? pathProgramFiles : null;
        }
    }
}
