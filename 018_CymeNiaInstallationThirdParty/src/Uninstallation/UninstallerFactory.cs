/*
 * Builds an Uninstaller for one third party. It picks a per-product configuration factory and
 * takes a config and a behavior from it. The class holds the shared services and hands each
 * product factory only the ones that factory needs. The installed checker is created anew from the
 * checker factory on every call. LocalDb entries are rejected with NotSupportedException, and enum
 * values not listed raise ArgumentOutOfRangeException; both are thrown from Create itself rather
 * than during the uninstall.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Configuration;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;
using CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories;

namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    [UsedImplicitly]
    public sealed class UninstallerFactory : IUninstallerFactory
    {
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;
        /// <summary>
        /// Among the listed cases, only Way2Call receives the download manager and the installer
        /// URL configuration.
        /// </summary>
        private readonly IFileDownloadManager _fileDownloadManager;
        /// <summary>
        /// Only the three SQL Server Express 2014 factories receive the registry editor.
        /// </summary>
        private readonly IRegistryEditor _registryEditor;
        
        /// <summary>
        /// Only the label printer factory uses this, for its pre-uninstall action.
        /// </summary>
        private readonly IApplicationsDependingDymoTerminator _applicationsDependingDymoTerminator;

        private readonly IThirdPartyInstalledCheckerFactory _thirdPartyInstalledCheckerFactory;
        private readonly IThirdPartyInstallerUrlsConfiguration _thirdPartyInstallerUrlsConfiguration;

        public UninstallerFactory(ILauncher launcher, IFileManager fileManager,
                                  IThirdPartyInstalledCheckerFactory thirdPartyInstalledCheckerFactory,
                                  IProductCodeInfoViewer productCodeInfoViewer, IRegistryEditor registryEditor,
                                  IFileDownloadManager fileDownloadManager,
                                  IThirdPartyInstallerUrlsConfiguration thirdPartyInstallerUrlsConfiguration,
                                  IApplicationsDependingDymoTerminator applicationsDependingDymoTerminator)
        {
            _launcher = launcher;
            _fileManager = fileManager;
            _productCodeInfoViewer = productCodeInfoViewer;
            _fileDownloadManager = fileDownloadManager;
            _registryEditor = registryEditor;
            _thirdPartyInstallerUrlsConfiguration = thirdPartyInstallerUrlsConfiguration;
            _applicationsDependingDymoTerminator = applicationsDependingDymoTerminator;
            _thirdPartyInstalledCheckerFactory = thirdPartyInstalledCheckerFactory;
        }

        /// <summary>
        /// Nothing is cached: every call builds a new configuration factory, config, behavior and
        /// Uninstaller, so two calls for the same product give independent objects.
        /// </summary>
        public IUninstaller Create(ThirdParties thirdParty)
        {
            var configFactory = GetUninstallerConfigurationFactory(thirdParty);
            var uninstallerConfig = configFactory.GetUninstallerConfig();
            var uninstallerBehavior = configFactory.GetUninstallerBehavior();
            return new Uninstaller(thirdParty, uninstallerConfig, uninstallerBehavior);
        }

        private IUninstallerConfigurationFactory GetUninstallerConfigurationFactory(ThirdParties thirdParty)
        {
            // Created before the switch, so the checker factory is called even for the LocalDb
            // values that then throw.
            var installedChecker = _thirdPartyInstalledCheckerFactory.CreateFrom(thirdParty);
            
            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687IdCardScanner:
                    return new AmbirDs687IdCardScannerDriverUninstallerConfigurationFactory(installedChecker, _launcher, _productCodeInfoViewer);
                case ThirdParties.AmbirDs687ixIdCardScanner:
                    return new AmbirDs687ixIdCardScannerDriverUninstallerConfigurationFactory(installedChecker, _launcher, _productCodeInfoViewer);
                case ThirdParties.DigitalPersonaFingerprint:
                    return new DigitalPersonaFingerprintDriverUninstallerConfigurationFactory(installedChecker, _launcher, _productCodeInfoViewer);
                case ThirdParties.DymoLabelPrinter:
                    return new DymoLabelPrinterDriverUninstallerConfigurationFactory(installedChecker, _launcher, _fileManager, _applicationsDependingDymoTerminator);
                case ThirdParties.EpsonReceiptPrinter:
                    return new EpsonReceiptPrinterDriverUninstallerConfigurationFactory(installedChecker, _launcher, _fileManager);
                case ThirdParties.MotorolaCoreScanner:
                    return new MotorolaCoreScannerDriverUninstallerConfigurationFactory(installedChecker, _launcher, _fileManager);
                case ThirdParties.SignaturePad:
                    return new TopazSignaturePadDriverUninstallerConfigurationFactory(installedChecker, _launcher, _productCodeInfoViewer);
                case ThirdParties.Way2CallDialer:
                    return new Way2CallDialerDriverUninstallerConfigurationFactory(installedChecker, _launcher, _fileDownloadManager, _fileManager, _thirdPartyInstallerUrlsConfiguration);
                case ThirdParties.ClSqlServerExpress2014:
                    return new ClSqlServerExpress2014UninstallerConfigurationFactory(installedChecker, _launcher, _registryEditor);
                case ThirdParties.TtSqlServerExpress2014:
                    return new TtSqlServerExpress2014UninstallerConfigurationFactory(installedChecker, _launcher, _registryEditor);
                case ThirdParties.KlSqlServerExpress2014:
                    return new KlSqlServerExpress2014UninstallerConfigurationFactory(installedChecker, _launcher, _registryEditor);
                // Both LocalDb versions fall through to the same NotSupportedException.
                case ThirdParties.SqlServerLocalDb2012:
                case ThirdParties.SqlServerLocalDb2014:
                    throw new NotSupportedException();
                // Reached for any ThirdParties value without a case above, including values cast
                // from integers outside the enum.
                default:
                    throw new ArgumentOutOfRangeException("thirdParty", thirdParty, null);
            }
        }
    }
}
