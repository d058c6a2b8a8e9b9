/*
 * Supplies the installation recipe for the scanner driver, which is delivered as a zip. The
 * archive URL, the setup .exe inside it and the .inf file named in the arguments are all chosen by
 * the same operating-system bitness test, so the three always match. The arguments point at the
 * .inf file inside the extraction folder through a placeholder, and the zip behavior replaces that
 * placeholder after unpacking.
 */
using System;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class MotorolaCoreScannerDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string MotorolaInstallerX86Name = "Motorola_CoreScanner_Driver_(32bit)_v2.05.0004.exe";
        private const string MotorolaInstallerX64Name = "Motorola_CoreScanner_Driver_(64bit)_v2.05.0004.exe";
        private const string MotorolaInstallerConfigX64FileName = "productionsetup_x64.inf";
        private const string MotorolaInstallerConfigX86FileName = "productionsetup_x86.inf";

        private const string Silent = "-s";
        private const string RedirectSetupPromptsResponsesTo = "-f1";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _driverX86Url;
        private readonly string _driverX64Url;

        public MotorolaCoreScannerDriverInstallerConfigurationFactory(
            IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            string driverX86Url,
            string driverX64Url)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _driverX86Url = driverX86Url;
            _driverX64Url = driverX64Url;
        }

        public InstallerConfig GetInstallerConfig()
        {
            string installationFileUrl = Environment.Is64BitOperatingSystem
                ? _driverX64Url
                : _driverX86Url;

            string setupDataFileName = Environment.Is64BitOperatingSystem
                ? MotorolaInstallerConfigX64FileName
                : MotorolaInstallerConfigX86FileName;

            // On 64-bit Windows this gives -s -f1"<placeholder>\productionsetup_x64.inf", with no
            // space after -f1. After extraction the placeholder becomes the archive_<guid> temp
            // folder.
            string arguments = $"{Silent} {RedirectSetupPromptsResponsesTo}\"{StartArgumentsPlaceholders.ArchiveExtractionFolderPlaceholder}\\{setupDataFileName}\"";

            return new InstallerConfig(installationFileUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, arguments);
        }

        /// <summary>
        /// The name is a path relative to the archive root, so the executable is expected at the
        /// top level of the zip.
        /// </summary>
        public IInstallerBehavior GetInstallerBehavior()
            => new ZipArchiveInstallerBehavior(Environment.Is64BitOperatingSystem ? MotorolaInstallerX64Name : MotorolaInstallerX86Name);
    }
}
