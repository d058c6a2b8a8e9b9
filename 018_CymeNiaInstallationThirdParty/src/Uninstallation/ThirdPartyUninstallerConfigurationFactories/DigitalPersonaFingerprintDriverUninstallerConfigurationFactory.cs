/*
 * Supplies the uninstall setup for the fingerprint driver runtime. The config holds the injected
 * installed check and "/q /norestart". The behavior removes the product through msiexec after
 * looking up the product code by its full display name. It also widens the accepted exit codes so
 * that a finished uninstall needing a restart still counts as success.
 */
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class DigitalPersonaFingerprintDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string Silent = "/q";
        private const string NoRestart = "/norestart";

        private const string ProductName = "DigitalPersona One Touch for Windows RTE 1.4.0.1";

        private const int SuccessfulCode = 0;
        /// <summary>
        /// Windows Installer's exit code for a successful operation that needs a restart. Because
        /// "/norestart" suppresses the reboot, this code is expected.
        /// </summary>
        private const int RestartRequiredCode = 3010;

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public DigitalPersonaFingerprintDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker, ILauncher launcher,
            IProductCodeInfoViewer productCodeInfoViewer)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            var arguments = string.Format("{0} {1}", Silent, NoRestart);
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, arguments);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            // Uninstaller tests the exit code with Contains against this list, so for example 3010
            // gives success and 1603 gives failure.
            return new WindowsInstallerUninstallerBehavior(_launcher, _productCodeInfoViewer, ProductName,
                new[] { SuccessfulCode, RestartRequiredCode });
        }
    }
}
