/*
 * Supplies the uninstall setup for one scanner driver. The config pairs the injected installed
 * check with the "/q" argument. The behavior removes the product through Windows Installer after
 * looking up its product code by the name "DS687". No success list is passed, so only exit code 0
 * counts as success.
 */
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class AmbirDs687IdCardScannerDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        /// <summary>
        /// WindowsInstallerUninstallerBehavior appends this after "/x {productCode}".
        /// </summary>
        private const string Silent = "/q";
        private const string ProductName = "DS687";
        
        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public AmbirDs687IdCardScannerDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker, ILauncher launcher,
            IProductCodeInfoViewer productCodeInfoViewer)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // Passes the method group, so the installed check runs each time Uninstaller calls
            // CheckInstalled and not when the config is built.
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, Silent);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new WindowsInstallerUninstallerBehavior(_launcher, _productCodeInfoViewer, ProductName);
        }
    }
}
