/*
 * Supplies the Topaz signature pad driver's uninstall settings: a config with the installed check
 * and the quiet switch "/q", and a WindowsInstallerUninstallerBehavior built from the launcher,
 * the product-code viewer and the product's display name.
 */
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class TopazSignaturePadDriverUninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string Silent = "/q";
        /// <summary>
        /// This name goes to the behavior together with the product-code viewer, in place of a
        /// fixed product code.
        /// </summary>
        private const string ProductName = "CymeNia Topaz e-Signatures SigPlus 3.64";

        private readonly IThirdPartyInstalledChecker _driverInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public TopazSignaturePadDriverUninstallerConfigurationFactory(
            IThirdPartyInstalledChecker driverInstalledChecker,
            ILauncher launcher,
            IProductCodeInfoViewer productCodeInfoViewer)
        {
            _driverInstalledChecker = driverInstalledChecker;
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // No pre- or post-uninstall actions are given, unlike in the Motorola and Way2Call
            // factories.
            return new UninstallerConfig(_driverInstalledChecker.CheckIfThirdPartyInstalled, Silent);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new WindowsInstallerUninstallerBehavior(_launcher, _productCodeInfoViewer, ProductName);
        }
    }
}
