/*
 * Supplies the uninstall setup for the 687ix scanner driver. The config holds the injected
 * installed check and the arguments "/quiet /norestart". The behavior looks up the Windows
 * Installer product code by the product name and runs msiexec to remove it. The default success
 * list {0} applies.
 */
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class AmbirDs687ixIdCardScannerDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string Silent = "/quiet";
        private const string NoRestart = "/norestart";

        /// <summary>
        /// Used as the lookup key for the product code. If no code is found, the behavior returns
        /// 1, which is not in {0}, so the uninstall is reported as failed without msiexec being
        /// run.
        /// </summary>
        private const string ProductName = "Ambir ImageScan Pro 687ix";

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public AmbirDs687ixIdCardScannerDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker, ILauncher launcher,
            IProductCodeInfoViewer productCodeInfoViewer)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // Gives "/quiet /norestart", so the final command line is "/x {productCode} /quiet
            // /norestart".
            var arguments = string.Format("{0} {1}", Silent, NoRestart);
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, arguments);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new WindowsInstallerUninstallerBehavior(_launcher, _productCodeInfoViewer, ProductName);
        }
    }
}
