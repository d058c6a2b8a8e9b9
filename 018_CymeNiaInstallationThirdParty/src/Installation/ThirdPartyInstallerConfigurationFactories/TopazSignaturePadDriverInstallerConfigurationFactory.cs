/*
 * Supplies the signature pad driver's download URL, its installed check and a silent switch, and
 * marks the download as an executable.
 */
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    /// <summary>
    /// Builds the install settings for the signature pad driver: one executable run with a single
    /// silent switch, and no pre-setup actions.
    /// </summary>
    public sealed class TopazSignaturePadDriverInstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// Used as the whole start argument string; no restart switch is added.
        /// </summary>
        private const string Silent = "/qn";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _driverUrl;

        public TopazSignaturePadDriverInstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            string driverUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _driverUrl = driverUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // The checker method is handed over uninvoked, and the installer decides when to call
            // it.
            return new InstallerConfig(_driverUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, Silent);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // SingleFileType.Exe selects executable handling for the downloaded file.
            return new SingleFileInstallerBehavior(SingleFileType.Exe);
        }
    }
}
