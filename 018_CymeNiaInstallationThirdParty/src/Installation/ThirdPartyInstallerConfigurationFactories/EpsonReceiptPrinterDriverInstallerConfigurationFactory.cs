/*
 * Supplies the installation recipe for the receipt printer driver: an .exe chosen by
 * operating-system bitness and launched with the single argument /rN. It is skipped when the
 * component's installed-check passes.
 */
using System;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class EpsonReceiptPrinterDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string NoRestart = "/rN";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _x86DriverUrl;
        private readonly string _x64DriverUrl;

        public EpsonReceiptPrinterDriverInstallerConfigurationFactory(
            IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            string x86DriverUrl,
            string x64DriverUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _x86DriverUrl = x86DriverUrl;
            _x64DriverUrl = x64DriverUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Is64BitOperatingSystem reflects Windows, not the process, so a 32-bit host on 64-bit
            // Windows downloads the X64 driver.
            string installationFileUrl = Environment.Is64BitOperatingSystem
                ? _x64DriverUrl
                : _x86DriverUrl;

            // The constant is the whole argument string; without it InstallerConfig would use an
            // empty string.
            return new InstallerConfig(installationFileUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, NoRestart);
        }

        public IInstallerBehavior GetInstallerBehavior() => new SingleFileInstallerBehavior(SingleFileType.Exe);
    }
}
