using System;
using System.Threading.Tasks;
using CymeNia.Analytics.GoogleAnalytics;
using CymeNia.Analytics.GoogleAnalytics.Configuration;
using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.CAUS.DeviceIdentification.DeviceRegistration;
using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common;
using CymeNia.Common.Configuration;
using CymeNia.Common.DiskSpaceManagement;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Hashing;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common.Wpf;
using CymeNia.Connector.Monitoring.Interfaces;
using CymeNia.Installation.Configuration;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Configuration;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation;
using CymeNia.SharedCredentials;
using CymeNia.UniversalInstaller.Foundation.Analytics;
using CymeNia.UniversalInstaller.Foundation.ApplicationIcons;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.Checkers;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions;
using CymeNia.UniversalInstaller.Foundation.ApplicationLaunching;
using CymeNia.UniversalInstaller.Foundation.Applications;
using CymeNia.UniversalInstaller.Foundation.DiskSpaceManagement;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.PrerequisitesInstallation;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Foundation.UniversalInstallerSettings;
using CymeNia.UniversalInstaller.Foundation.UserSession;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using CymeNia.UniversalInstaller.UI.Views;
using CymeNia.UniversalInstaller.UI.Views.ApplicationInstallation;
using CymeNia.UniversalInstaller.UI.Views.ApplicationModification;
using CymeNia.UniversalInstaller.UI.Views.DriverInstallation;
using CymeNia.UniversalInstaller.UI.Views.DriverUninstallation;
using CymeNia.UniversalInstaller.UI.Views.Installation;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Prism;
using Prism.Regions;
using Unity;

namespace CymeNia.UniversalInstaller.UI
{
    /// <summary>
    /// The program's container. The constructor registers the services of every part the program
    /// uses, none of which creates a WPF object; RegisterUi adds the WPF services, the dialogs and
    /// the navigation over the main window's region manager. View models are resolved by type.
    /// </summary>
    public class CompositionRoot
    {
        public IUnityContainer Container { get; }

        public CompositionRoot()
        {
            Container = new UnityContainer();
            RegisterServices(Container);
        }

        #region Registrations

        private static void RegisterServices(IUnityContainer container)
        {
            // Common (012)
            container.RegisterSingleton<IRegistryEditor, RegistryEditor>();
            container.RegisterSingleton<IFileManager, FileManager>();
            container.RegisterSingleton<IJsonSerializer, NewtonsoftJsonSerializer>();
            container.RegisterSingleton<IHashAlgorithm, Sha256HashAlgorithm>();
            container.RegisterSingleton<ICommonConfigManager, CommonConfigManager>();
            container.RegisterSingleton<IEnvironmentInfoService, EnvironmentInfoService>();
            container.RegisterSingleton<ILauncher, Launcher>();
            container.RegisterSingleton<IDiskSpaceManager, DiskSpaceManager>();
            container.RegisterSingleton<IWebSiteAvailabilityChecker, WebSiteAvailabilityChecker>();
            container.RegisterSingleton<IIpAddressAvailabilityChecker, IpAddressAvailabilityChecker>();
            container.RegisterSingleton<INetworkManagerSettings, NetworkManagerSettings>();
            container.RegisterSingleton<INetworkManager, NetworkManager>();
            container.RegisterSingleton<IDownloadCache, AppDataFolderDownloadCache>();
            container.RegisterSingleton<IHttpDownloadWebClient, HttpDownloadWebClient>();
            container.RegisterSingleton<IDownloadOperationFactory, DownloadOperationFactory>();
            container.RegisterSingleton<IFileDownloadManager, FileDownloadManager>();
            container.RegisterSingleton<IProductCodeInfoViewer, ProductCodeInfoViewer>();
            container.RegisterSingleton<IUpgradeCodeInfoViewer, UpgradeCodeInfoViewer>();

            // Third-party drivers (018) and the Connector's monitoring storage (013)
            container.RegisterSingleton<IThirdPartyInstallerUrlsConfiguration, ThirdPartyInstallerUrlsConfiguration>();
            container.RegisterSingleton<IObsoleteAmbirDriverUninstaller, ObsoleteAmbirDriverUninstaller>();
            container.RegisterSingleton<IApplicationsDependingDymoTerminator, ApplicationsDependingDymoTerminator>();
            container.RegisterSingleton<INetFramework35Installer, NetFramework35Installer>();
            container.RegisterSingleton<IVisualCppRedistributableInstaller, VisualCppRedistributableInstaller>();
            container.RegisterSingleton<IThirdPartyInstalledCheckerFactory, ThirdPartyInstalledCheckerFactory>();
            container.RegisterSingleton<IInstallerFactory, InstallerFactory>();
            container.RegisterSingleton<IUninstallerFactory, UninstallerFactory>();
            container.RegisterSingleton<IThirdPartyInstallationService, ThirdPartyInstallationService>();
            container.RegisterSingleton<IConnectorMonitoringStorage, Connector.Monitoring.ConnectorMonitoring.ConnectorMonitoringStorage>();

            // Product API (011), shared credentials (024), device identity (003), analytics (002)
            container.RegisterSingleton<ICymeNiaApiServiceConfiguration, CymeNiaApiServiceConfiguration>();
            container.RegisterSingleton<ICymeNiaApiService, CymeNiaApiService>();
            container.RegisterSingleton<ICymeNiaSharedCredentialsStorage, CymeNiaSharedCredentialsStorage>();
            container.RegisterSingleton<IDeviceIdentifier, HardwareDeviceIdentifier>();
            container.RegisterSingleton<IDeviceRegistrationService, DeviceRegistrationService>();
            container.RegisterSingleton<IDeviceUserInfoBuilder, DeviceUserInfoBuilder>();
            container.RegisterSingleton<IGoogleAnalyticsConfiguration, GoogleAnalyticsConfiguration>();
            container.RegisterSingleton<IGoogleAnalyticsService, GoogleAnalyticsService>();

            // Foundation (026) and the program's strings and icons (008)
            container.RegisterSingleton<IUniversalInstallerResourcesManager, UniversalInstallerResourcesManager>();
            container.RegisterSingleton<IUniversalInstallerFoundationConfiguration, UniversalInstallerFoundationConfiguration>();
            container.RegisterSingleton<ISupportedApplicationsManager, SupportedApplicationsManager>();
            container.RegisterSingleton<IApplicationIconProvider, ApplicationIconProvider>();
            container.RegisterSingleton<IApplicationLauncherFactory, ApplicationLauncherFactory>();
            container.RegisterSingleton<IAppInstallationDiskSpaceManager, AppInstallationDiskSpaceManager>();
            container.RegisterSingleton<IPrerequisitesInstallationService, PrerequisitesInstallationService>();
            container.RegisterSingleton<IAppUninstallCommandFactory, AppUninstallCommandFactory>();
            container.RegisterSingleton<IApplicationInstalledChecker, ConnectorInstalledChecker>(nameof(ConnectorInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, ConciergeLinkInstalledChecker>(nameof(ConciergeLinkInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, TimeTrackerInstalledChecker>(nameof(TimeTrackerInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, KeyLinkInstalledChecker>(nameof(KeyLinkInstalledChecker));
            container.RegisterSingleton<IApplicationInstallationService, ApplicationInstallationService>();
            container.RegisterSingleton<IApplicationService, ApplicationService>();
            container.RegisterSingleton<IDriverInstallationService, DriverInstallationService>();
            container.RegisterSingleton<IDriverInstallationRequestService, InstallationRequestService>();
            container.RegisterSingleton<IUiAnalyticsService, UiAnalyticsService>();
            container.RegisterSingleton<IUserSessionService, UserSessionService>();

            // The program's view-model helpers (007)
            container.RegisterSingleton<IDriverViewModelFactory, DriverViewModelFactory>();
        }

        /// <summary>
        /// The WPF services, the dialog service and the navigation service over the main window's
        /// region manager, set as NavigationServiceContext.Current, with each page under its region.
        /// </summary>
        public void RegisterUi(IRegionManager regionManager)
        {
            Func<Type, object> resolver = type => Container.Resolve(type);
            var viewViewModelTypeResolver = new ViewViewModelTypeResolver(typeof(CompositionRoot).Assembly);

            Container.RegisterSingleton<IApplicationDispatcher, WpfApplicationDispatcher>();
            Container.RegisterSingleton<IWpfMeasureManager, WpfMeasureManager>();
            Container.RegisterSingleton<IVirtualKeyboard, VirtualKeyboard>();
            Container.RegisterSingleton<IDialogWindowFactory, DialogWindowFactory>();
            Container.RegisterInstance<IDialogService>(new DialogService(Container.Resolve<IDialogWindowFactory>(), viewViewModelTypeResolver, resolver));

            var navigationService = new NavigationService(regionManager, viewViewModelTypeResolver, resolver);
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ContentRegion, typeof(ApplicationsSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ContentRegion, typeof(SettingsView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(ConsentView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(ApplicationsInstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(InstallationResultView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(DriversToInstallSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(DriversInstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(ModifyApplicationMainView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversToUninstallSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversUninstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversUninstallationResultView));
            Container.RegisterInstance<INavigationService>(navigationService);
            NavigationServiceContext.Current = navigationService;
        }

        #endregion

        /// <summary>
        /// Sets the interaction tracker over the initialised analytics, and restores the session the
        /// other CymeNia applications share (which hands the stored device id to the API client), so
        /// the first page can load the applications.
        /// </summary>
        public async Task StartAsync()
        {
            var uiAnalyticsService = Container.Resolve<IUiAnalyticsService>();
            uiAnalyticsService.Initialize();
            TrackerContext.Current = new UserInteractionTracker(uiAnalyticsService);

            var userSessionService = Container.Resolve<IUserSessionService>();
            if (userSessionService.CanRestoreSession)
            {
                var isSessionRestored = await userSessionService.RestoreSessionAsync();
                LoggerContext.Current.Log($"Session restored: {isSessionRestored}.");
            }
        }
    }
}
