/*
 * Supplies the installation recipe for the fingerprint reader driver. It is an .msi downloaded
 * from the URL matching the operating system's bitness and launched with the Windows Installer
 * options for no user interface and no automatic restart. The component's installed-check is
 * reused as the skip test.
 */
using System;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class DigitalPersonaFingerprintDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/qn";
        private const string NoRestart = "/norestart";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _driverX86Url;
        private readonly string _driverX64Url;

        public DigitalPersonaFingerprintDriverInstallerConfigurationFactory(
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

            // Yields "/qn /norestart", which the single-file behavior passes to the launcher
            // unchanged.
            string arguments = $"{Silent} {NoRestart}";

            // The check is passed as a method group, so it runs each time the Installer asks for
            // it, not here.
            return new InstallerConfig(installationFileUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, arguments);
        }

        public IInstallerBehavior GetInstallerBehavior() => new SingleFileInstallerBehavior(SingleFileType.Msi);
    }
}
