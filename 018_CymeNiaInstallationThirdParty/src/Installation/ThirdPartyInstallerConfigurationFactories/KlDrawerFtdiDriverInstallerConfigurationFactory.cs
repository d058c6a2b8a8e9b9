/*
 * Describes how to deploy the FTDI driver for the KL drawer. The config pairs the installer URL
 * and the injected installed-check with the "/SE /SW" switches and a one-element exit-code list.
 * The behavior picks the dpinst executable that matches the OS bitness reported by the injected
 * environment service and passes its path to a ZipArchiveInstallerBehavior.
 */
using System.Collections.Generic;
using System.IO;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public class KlDrawerFtdiDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/SE /SW";

        private const string FolderName = "FTDI-Driver";
        private const string X86FileName = "dpinst-x86.exe";
        private const string X64FileName = "dpinst-amd64.exe";

        /// <summary>
        /// This is the only value in the exit-code list given to InstallerConfig; 512 is kept as
        /// given.
        /// </summary>
        private const int SuccessfulExitCode = 512;

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IFileManager _fileManager;
        private readonly string _installerUrl;

        public KlDrawerFtdiDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker, IEnvironmentInfoService environmentInfoService, IFileManager fileManager, string installerUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _environmentInfoService = environmentInfoService;
            _fileManager = fileManager;
            _installerUrl = installerUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Unlike the SQL Server factories, this call passes an explicit exit-code list as a
            // fourth argument.
            return new InstallerConfig(_installerUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, Silent,
                                       new List<int> { SuccessfulExitCode });
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // Bitness comes from the injected IEnvironmentInfoService rather than
            // System.Environment, so tests can substitute it.
            string fileName = _environmentInfoService.Is64BitOperatingSystem ? X64FileName : X86FileName;
            // This is a relative path with no drive or root, for example
            // "FTDI-Driver\dpinst-amd64.exe" on a 64-bit system.
            string sourceFilePath = Path.Combine(FolderName, fileName);

            return new ZipArchiveInstallerBehavior(_fileManager, sourceFilePath);
        }
    }
}
