/*
 * Supplies the .NET Framework 4.5.2 setup: the installer URL, the injected installed-check and the
 * fixed "/q /norestart" switches, plus a SingleFileInstallerBehavior for an .exe. There is no
 * UI-mode choice and no exit-code list.
 */
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public class NetFramework452InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// This is public, so other code can read the exact switches; "/q" runs the setup quietly
        /// and "/norestart" stops it from rebooting the machine.
        /// </summary>
        public const string InstallerArguments = "/q /norestart";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        /// <summary>
        /// This field holds the constructor's installerUrl argument unchanged.
        /// </summary>
        private readonly string _installerUri;

        public NetFramework452InstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker, string installerUrl)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _installerUri = installerUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // The checker method is passed as a delegate and runs when InstallerConfig decides to
            // call it.
            return new InstallerConfig(_installerUri, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, InstallerArguments);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            // The downloaded installer is treated as one executable file, with no archive
            // extraction.
            return new SingleFileInstallerBehavior(SingleFileType.Exe);
        }
    }
}
