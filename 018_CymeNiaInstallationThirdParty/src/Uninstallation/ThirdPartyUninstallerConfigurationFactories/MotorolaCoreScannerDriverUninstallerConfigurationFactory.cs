/*
 * Supplies the uninstall settings for the CoreScanner driver, whose InstallShield setup.exe runs
 * silently with a response file. GetUninstallerConfig reads the embedded uninstall.inf, fills in
 * the x64 or x86 product code depending on which registry key the checker finds, writes the result
 * to a new temp file, and registers a post-uninstall action that deletes that file.
 * GetUninstallerBehavior finds setup.exe in the InstallShield folder named after a product code,
 * preferring the native path.
 */
using System;
using System.IO;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class MotorolaCoreScannerDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string EmbeddedConfigFileName = "CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories.Resources.uninstall.inf";
        private const string Silent = "-s";
        private const string ConfigFileConfiguration = "-f1";

        private const string ProductCodeX64 = "A1C39396-3FEA-4C9B-B48E-E874420EF9CB";
        private const string ProductCodeX86 = "DB558240-A8C4-45C0-93DE-C6465DF32C6D";

        private readonly IMotorolaCoreScannerDriverInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        /// <summary>
        /// GetUninstallerConfig writes this field and the delete action reads it later, so the
        /// action removes whichever path the most recent call stored.
        /// </summary>
        private string _tempConfigFileName;

        public MotorolaCoreScannerDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker,
            ILauncher launcher,
            IFileManager fileManager)
        {
            // Throws InvalidCastException unless the checker also implements
            // IMotorolaCoreScannerDriverInstalledChecker, as the checker that
            // ThirdPartyInstalledCheckerFactory creates for MotorolaCoreScanner does.
            _driverInstalledChecker = (IMotorolaCoreScannerDriverInstalledChecker)driverInstalledChecker;
            _launcher = launcher;
            _fileManager = fileManager;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // The lambda reads the field when it runs, not when it is created, so it sees the path
            // assigned just below.
            var postActions = new Action[] { () => _fileManager.DeleteFile(_tempConfigFileName) };

            _tempConfigFileName = GetConfigFileName();

            // -f1 and the path are joined with no space, giving "-s -f1" followed directly by the
            // temp file path.
            var arguments = string.Format("{0} {1}{2}", Silent, ConfigFileConfiguration, _tempConfigFileName);

            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, arguments, postUninstallActions: postActions);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            var uninstallerPath = GetUninstallerFilePath();

            return new UninstallFileUninstallerBehavior(_launcher, uninstallerPath);
        }

        private string GetConfigFileName()
        {
            var config = GetConfigurationText();

            config = config.Replace(
                "[PRODUCT_CODE]",
                _driverInstalledChecker.CheckIfX64DriverInstalled() ? ProductCodeX64 : ProductCodeX86);

            // GetTempFileName creates an empty file and returns its path, and WriteAllText then
            // fills it.
            var configFileName = Path.GetTempFileName();

            _fileManager.WriteAllText(configFileName, config);

            return configFileName;
        }

        private static string GetConfigurationText()
        {
            using (var stream = typeof(MotorolaCoreScannerDriverUninstallerConfigurationFactory)
                .Assembly
                .GetManifestResourceStream(EmbeddedConfigFileName))
            using (var reader = new BinaryReader(stream))
            {
                // Length counts bytes, which the UTF-8 character count never exceeds, so one
                // ReadChars call reads the whole resource.
                return new string(reader.ReadChars((int)stream.Length));
            }
        }

        private string GetUninstallerFilePath()
        {
            var envProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            var envProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            // The tripled braces produce the product code wrapped in literal braces.
            const string pathAfterProgramFiles = @"InstallShield Installation Information\{{{0}}}\setup.exe";

            var pathProgramFiles = envProgramFiles != null ? Path.Combine(envProgramFiles, string.Format(pathAfterProgramFiles, ProductCodeX64)) : null;
            var pathProgramFilesX86 = Path.Combine(envProgramFilesX86, string.Format(pathAfterProgramFiles, ProductCodeX86));

            // Unlike the Epson factory, this checks the native path first and the x86 path second.
            if (!_fileManager.FileExists(pathProgramFiles))
            {
                return _fileManager.FileExists(pathProgramFilesX86) ? pathProgramFilesX86 : null;
            }

            return pathProgramFiles;
        }
    }
}
