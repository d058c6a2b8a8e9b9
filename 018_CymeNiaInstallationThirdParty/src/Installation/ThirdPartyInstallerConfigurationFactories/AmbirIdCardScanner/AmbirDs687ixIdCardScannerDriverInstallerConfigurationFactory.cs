/*
 * Builds the install settings for the DS687ix ID card scanner driver from one URL regardless of
 * architecture, pairing an installed-check delegate with MSI file handling.
 */
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner
{
    /// <summary>
    /// Configures the ixIdCardScanner driver as a single MSI that runs with quiet and no-restart
    /// switches and has no pre-setup actions.
    /// </summary>
    public sealed class AmbirDs687ixIdCardScannerDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/quiet";
        private const string NoRestart = "/norestart";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _driverUrl;

        public AmbirDs687ixIdCardScannerDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            string driverUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _driverUrl = driverUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Yields "/quiet /norestart", so msiexec runs without UI and without rebooting.
            var startArguments = string.Format("{0} {1}", Silent, NoRestart);

            // The three-argument constructor is used because no pre-setup actions apply. The
            // checker method is passed uninvoked and runs when the installer asks.
            return new InstallerConfig(_driverUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, startArguments);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // The behavior matches the download type: an MSI package, not an executable.
            return new SingleFileInstallerBehavior(SingleFileType.Msi);
        }
    }
}
