/*
 * Configures the Zebra CoreScanner driver install, choosing the 32-bit or 64-bit download URL and
 * installer file name from System.Environment. The arguments run the InstallShield setup silently
 * and read its answers from setup.iss under a folder given by a bracketed token. The behavior is a
 * ZipArchiveInstallerBehavior given the matching installer file name, so the URL and file name
 * always come from the same bitness test.
 */
using System;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class ZebraCoreScannerDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// The file names include the driver version, so they must change whenever the driver
        /// packaged at the URLs changes.
        /// </summary>
        private const string ZebraInstallerX86Name = "Zebra_CoreScanner_Driver_(32bit)_v3.02.0001.exe";
        private const string ZebraInstallerX64Name = "Zebra_CoreScanner_Driver_(64bit)_v3.02.0001.exe";
        /// <summary>
        /// This is the InstallShield response file that answers the setup prompts during a silent
        /// run.
        /// </summary>
        private const string ZebraInstallerConfigFileName = "setup.iss";

        private const string Silent = "-s";
        /// <summary>
        /// Must be followed directly by the response-file path, with no space.
        /// </summary>
        private const string RedirectSetupPromptsResponsesTo = "-f1";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly IFileManager _fileManager;
        private readonly string _driverX86Url;
        private readonly string _driverX64Url;

        public ZebraCoreScannerDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker, IFileManager fileManager,
            string driverX86Url, string driverX64Url)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _fileManager = fileManager;
            _driverX86Url = driverX86Url;
            _driverX64Url = driverX64Url;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Bitness comes from System.Environment here, not from an injected service, so the
            // choice follows the real OS.
            string driverInstallerUrl = Environment.Is64BitOperatingSystem ? _driverX64Url : _driverX86Url;
            // The bracketed folder token is written into the path literally and is not replaced in
            // this class.
            var configFilePath = $"[ARCHIVE_EXTRACTION_FOLDER]\\{ZebraInstallerConfigFileName}";

            // Produces -s -f1"[ARCHIVE_EXTRACTION_FOLDER]\setup.iss", with the quoted path joined
            // directly to -f1.
            string arguments = $"{Silent} {RedirectSetupPromptsResponsesTo}\"{configFilePath}\"";

            return new InstallerConfig(driverInstallerUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled,
                                      arguments);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // This uses the same bitness test as GetInstallerConfig, so the file name matches the
            // downloaded URL.
            string installerName = Environment.Is64BitOperatingSystem ? ZebraInstallerX64Name : ZebraInstallerX86Name;

            return new ZipArchiveInstallerBehavior(_fileManager, installerName);
        }
    }
}
