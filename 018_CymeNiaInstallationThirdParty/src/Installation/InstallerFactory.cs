/*
 * Builds a runnable Installer for one third-party component. Create asks
 * GetInstallerConfigurationFactory for a component-specific factory, which receives the
 * installed-check for that component plus just the download URLs and helper services that
 * component needs. Create then takes both the InstallerConfig and the IInstallerBehavior from that
 * one factory and joins them with the shared download manager and launcher. The injected services
 * are kept for the factory's lifetime, and the same instances go into every installer it builds. A
 * component value the switch does not handle throws ArgumentOutOfRangeException, so no Installer
 * is returned for it.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Configuration;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation
{
    [UsedImplicitly]
    public sealed class InstallerFactory : IInstallerFactory
    {
        /// <summary>
        /// Single source of download URLs. Each switch case reads only the properties for its own
        /// component, and several cases receive an X86 and an X64 URL so that their factory can
        /// choose by bitness.
        /// </summary>
        private readonly IThirdPartyInstallerUrlsConfiguration _thirdPartyInstallerUrlConfiguration;
        /// <summary>
        /// Helpers that each go to one component: the obsolete-driver uninstaller only to the
        /// AmbirDs687 factory, the Dymo-dependent application terminator and the .NET Framework 3.5
        /// installer only to the Dymo factory, and the Visual C++ redistributable installer only to
        /// the Way2Call factory.
        /// </summary>
        private readonly IObsoleteAmbirDriverUninstaller _obsoleteAmbirDriverUninstaller;
        private readonly IApplicationsDependingDymoTerminator _applicationsDependingDymoTerminator;
        private readonly INetFramework35Installer _netFramework35Installer;
        private readonly IVisualCppRedistributableInstaller _visualCppRedistributableInstaller;
        /// <summary>
        /// Shared services: the download manager and the launcher go into every Installer built by
        /// Create, and the launcher and file manager also go to the three SqlServerExpress2014
        /// factories.
        /// </summary>
        private readonly IFileDownloadManager _fileDownloadManager;
        private readonly IThirdPartyInstalledCheckerFactory _thirdPartyInstalledCheckerFactory;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;

        public InstallerFactory(
            IThirdPartyInstallerUrlsConfiguration thirdPartyInstallerUrlConfiguration,
            IObsoleteAmbirDriverUninstaller obsoleteAmbirDriverUninstaller,
            IApplicationsDependingDymoTerminator applicationsDependingDymoTerminator,
            INetFramework35Installer netFramework35Installer,
            IVisualCppRedistributableInstaller visualCppRedistributableInstaller,
            IFileDownloadManager fileDownloadManager,
            IThirdPartyInstalledCheckerFactory thirdPartyInstalledCheckerFactory,
            ILauncher launcher,
            IFileManager fileManager)
        {
            _thirdPartyInstallerUrlConfiguration = thirdPartyInstallerUrlConfiguration;
            _obsoleteAmbirDriverUninstaller = obsoleteAmbirDriverUninstaller;
            _applicationsDependingDymoTerminator = applicationsDependingDymoTerminator;
            _netFramework35Installer = netFramework35Installer;
            _visualCppRedistributableInstaller = visualCppRedistributableInstaller;
            _fileDownloadManager = fileDownloadManager;
            _thirdPartyInstalledCheckerFactory = thirdPartyInstalledCheckerFactory;
            _launcher = launcher;
            _fileManager = fileManager;
        }

        /// <summary>
        /// Each call builds a fresh configuration factory and Installer, and nothing is cached
        /// between calls. installationUiMode defaults to Silent and only reaches the three
        /// SqlServerExpress2014 factories; every other component ignores it.
        /// </summary>
        public IInstaller Create(ThirdParties thirdParty, InstallationUiMode installationUiMode = InstallationUiMode.Silent)
        {
            var installerConfigurationFactory = GetInstallerConfigurationFactory(thirdParty, installationUiMode);

            // Config and behavior must come from the same factory because they are paired. For
            // example, the Motorola arguments contain the archive-folder placeholder, and only the
            // zip behavior returned by that same factory fills it in.
            var installerConfig = installerConfigurationFactory.GetInstallerConfig();
            var installerBehavior = installerConfigurationFactory.GetInstallerBehavior();

            return new Installer(installerConfig, installerBehavior, _fileDownloadManager, _launcher);
        }

        private IInstallerConfigurationFactory GetInstallerConfigurationFactory(ThirdParties thirdParty, InstallationUiMode installationUiMode)
        {
            // The checker is requested before the switch, so CreateFrom also receives values that
            // the default branch later rejects.
            var thirdPartyInstalledChecker = _thirdPartyInstalledCheckerFactory.CreateFrom(thirdParty);

            switch (thirdParty)
            {
                // The AmbirDs687 factory gets both bitness URLs plus the obsolete-driver
                // uninstaller. The AmbirDs687ix case below gets a single URL and no uninstaller.
                case ThirdParties.AmbirDs687IdCardScanner:
                    return new AmbirDs687IdCardScannerDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _obsoleteAmbirDriverUninstaller,
                        _thirdPartyInstallerUrlConfiguration.AmbirDs687IdCardScannerDriverX86Url,
                        _thirdPartyInstallerUrlConfiguration.AmbirDs687IdCardScannerDriverX64Url);
                case ThirdParties.AmbirDs687ixIdCardScanner:
                    return new AmbirDs687ixIdCardScannerDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.AmbirDs687ixIdCardScannerDriverUrl);
                case ThirdParties.DigitalPersonaFingerprint:
                    return new DigitalPersonaFingerprintDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.DigitalPersonaFingerprintReaderDriverX86Url,
                        _thirdPartyInstallerUrlConfiguration.DigitalPersonaFingerprintReaderDriverX64Url);
                // Dymo receives its driver URL and the .NET Framework 3.5 URL together with the
                // two matching helper services.
                case ThirdParties.DymoLabelPrinter:
                    return new DymoLabelPrinterDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _applicationsDependingDymoTerminator,
                        _netFramework35Installer,
                        _thirdPartyInstallerUrlConfiguration.DymoLabelPrinterDriverUrl,
                        _thirdPartyInstallerUrlConfiguration.NetFramework35Url);
                case ThirdParties.EpsonReceiptPrinter:
                    return new EpsonReceiptPrinterDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.EpsonReceiptPrinterDriverX86Url,
                        _thirdPartyInstallerUrlConfiguration.EpsonReceiptPrinterDriverX64Url);
                case ThirdParties.MotorolaCoreScanner:
                    return new MotorolaCoreScannerDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.MotorolaCoreScannerDriverX86Url,
                        _thirdPartyInstallerUrlConfiguration.MotorolaCoreScannerDriverX64Url);
                // Way2Call gets one driver URL but both the X86 and X64 Visual C++ redistributable
                // URLs.
                case ThirdParties.Way2CallDialer:
                    return new Way2CallDialerDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _visualCppRedistributableInstaller,
                        _thirdPartyInstallerUrlConfiguration.Way2CallDialerDriverUrl,
                        _thirdPartyInstallerUrlConfiguration.VisualCppRedistributableX86Url,
                        _thirdPartyInstallerUrlConfiguration.VisualCppRedistributableX64Url);
                case ThirdParties.SignaturePad:
                    return new TopazSignaturePadDriverInstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.TopazSignaturePadDriverUrl);
                case ThirdParties.SqlServerLocalDb2012:
                    return new SqlServerLocalDb2012InstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.SqlServerLocalDbInstallerUrl);
                case ThirdParties.SqlServerLocalDb2014:
                    return new SqlServerLocalDb2014InstallerConfigurationFactory(
                        thirdPartyInstalledChecker,
                        _thirdPartyInstallerUrlConfiguration.SqlServerLocalDb2014InstallerUrl);
                // The three SqlServerExpress2014 variants receive identical arguments, with the
                // URL already resolved by bitness here; they differ only in which factory class is
                // built.
                case ThirdParties.ClSqlServerExpress2014:
                    return new ClSqlServerExpress2014InstallerConfigurationFactory(
                        thirdPartyInstalledChecker, _launcher, _fileManager, GetSqlServerExpress2014Url(), installationUiMode);
                case ThirdParties.TtSqlServerExpress2014:
                    return new TtSqlServerExpress2014InstallerConfigurationFactory(
                        thirdPartyInstalledChecker, _launcher, _fileManager, GetSqlServerExpress2014Url(), installationUiMode);
                case ThirdParties.KlSqlServerExpress2014:
                    return new KlSqlServerExpress2014InstallerConfigurationFactory(
                        thirdPartyInstalledChecker, _launcher, _fileManager, GetSqlServerExpress2014Url(), installationUiMode);
                default:
                    throw new ArgumentOutOfRangeException(nameof(thirdParty), thirdParty, null);
            }
        }

        /// <summary>
        /// Chooses by operating-system bitness, not process bitness, so a 32-bit process on 64-bit
        /// Windows still gets the X64 URL. The choice is re-evaluated on every call.
        /// </summary>
        private string GetSqlServerExpress2014Url()
        {
            return Environment.Is64BitOperatingSystem
                ? _thirdPartyInstallerUrlConfiguration.SqlServerExpress2014X64Url
                : _thirdPartyInstallerUrlConfiguration.SqlServerExpress2014X86Url;
        }
    }
}
