/*
 * Builds the program's Unity container and fixes the order of start-up around it. The constructor
 * maps every non-UI interface to its implementation and points NLog's logDirectory variable at the
 * reporting logs folder. App then calls RegisterUi with the main window's region manager, and only
 * after that calls StartAsync, which resolves the language, analytics, session and reporting
 * services in a fixed order. Nearly every mapping is a container singleton, so all consumers of
 * one interface share one instance and its state; the two view-model mappings at the end are
 * transient. Registering only records mappings, and each object is built when it is first
 * resolved.
 */
using System;
using System.IO;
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
using CymeNia.Common.Archiving;
using CymeNia.Common.Configuration;
using CymeNia.Common.DiskSpaceManagement;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.EventLogManagement;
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
using CymeNia.Localization;
using CymeNia.Localization.Configuration;
using CymeNia.MantisBT;
using CymeNia.MantisBT.Configuration;
using CymeNia.MantisBT.DataContracts.Factories;
using CymeNia.Reporting;
using CymeNia.Reporting.Attachments;
using CymeNia.Reporting.CAUS;
using CymeNia.Reporting.Configuration;
using CymeNia.Reporting.DeviceInfoProviders;
using CymeNia.Reporting.Interfaces;
using CymeNia.Reporting.ReportingInfoAppenders;
using CymeNia.Sentry;
using CymeNia.Sentry.Configuration;
using CymeNia.Sentry.Interfaces;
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
using CymeNia.UniversalInstaller.Foundation.Reporting;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Foundation.UniversalInstallerSettings;
using CymeNia.UniversalInstaller.Foundation.UserSession;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.Interfaces;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using CymeNia.UniversalInstaller.UI.ViewModels.GeneralSettings;
using CymeNia.UniversalInstaller.UI.ViewModels.Reporting;
using CymeNia.UniversalInstaller.UI.Views;
using CymeNia.UniversalInstaller.UI.Views.ApplicationInstallation;
using CymeNia.UniversalInstaller.UI.Views.ApplicationModification;
using CymeNia.UniversalInstaller.UI.Views.DriverInstallation;
using CymeNia.UniversalInstaller.UI.Views.DriverUninstallation;
using CymeNia.UniversalInstaller.UI.Views.GeneralSettings;
using CymeNia.UniversalInstaller.UI.Views.Installation;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Prism;
using NLog;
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
        /// <summary>
        /// Kept for the program's lifetime. On a second start, App resolves
        /// IDriverInstallationRequestService from it after StartAsync, and the resolver delegates
        /// in RegisterUi read it every time they create a view model.
        /// </summary>
        public IUnityContainer Container { get; }

        public CompositionRoot()
        {
            // Created first, so that RegisterServices and the two Resolve calls below all act on
            // the same container.
            Container = new UnityContainer();
            // Must run before the Resolve calls below, because Unity cannot resolve an interface
            // that has no mapping. Resolving them here also creates the config manager and
            // reporting configuration singletons early, and later consumers get those same
            // instances. For example, an AppDataDirectory of A and an ApplicationLogsDirectory of
            // Logs give A\Logs; Path.Combine returns the second part alone if that part is rooted.
            RegisterServices(Container);
            // The log file lies in the folder whose logs the problem reports attach.
            LogManager.Configuration.Variables["logDirectory"] = Path.Combine(Container.Resolve<ICommonConfigManager>().AppDataDirectory,
                Container.Resolve<IReportingConfiguration>().ApplicationLogsDirectory);
        }

        #region Registrations

        /// <summary>
        /// Records the type mappings only. Unity builds each implementation, with its constructor
        /// dependencies, on the first Resolve, so the order of the lines below does not matter and
        /// a dependency may be registered after the type that needs it. RegisterSingleton keeps one
        /// instance for the container's lifetime.
        /// </summary>
        private static void RegisterServices(IUnityContainer container)
        {
            // Common (012)
            container.RegisterSingleton<IRegistryEditor, RegistryEditor>();
            container.RegisterSingleton<IFileManager, FileManager>();
            container.RegisterSingleton<IJsonSerializer, NewtonsoftJsonSerializer>();
            // Every consumer that asks for IHashAlgorithm gets the SHA-256 implementation.
            container.RegisterSingleton<IHashAlgorithm, Sha256HashAlgorithm>();
            // Resolved in the constructor for AppDataDirectory, so this instance exists before the
            // other services are created.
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
            container.RegisterSingleton<IZipArchiver, ZipArchiver>();
            container.RegisterSingleton<IEventLogManager, EventLogManager>();

            // The application language (019)
            container.RegisterSingleton<IApplicationLanguageManager, ApplicationLanguageManager>();
            container.RegisterSingleton<ISystemLanguageManager, SystemLanguageManager>();
            container.RegisterSingleton<IDefaultApplicationsLanguageManager, DefaultApplicationsLanguageManager>();
            container.RegisterSingleton<ILocalizationSettingsProvider, LocalizationSettingsProvider>();
            container.RegisterSingleton<IApplicationLanguageConfiguration, ApplicationLanguageConfiguration>();
            // StartAsync resolves this service first, and each LanguageSelectorViewModel is built
            // over it. Because it is a singleton, a selection saved through one view model is seen
            // by every other consumer.
            container.RegisterSingleton<IApplicationLanguageService, ApplicationLanguageService>();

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
            // As a singleton, the API client that receives the stored device id during the session
            // restore in StartAsync is the same one every later caller uses.
            container.RegisterSingleton<ICymeNiaApiService, CymeNiaApiService>();
            container.RegisterSingleton<ICymeNiaSharedCredentialsStorage, CymeNiaSharedCredentialsStorage>();
            // HardwareDeviceIdentifier runs a new WMI query on each Identify call. It returns the
            // first UUID reported for Win32_ComputerSystemProduct, or null when the query yields
            // no row.
            container.RegisterSingleton<IDeviceIdentifier, HardwareDeviceIdentifier>();
            container.RegisterSingleton<IDeviceRegistrationService, DeviceRegistrationService>();
            container.RegisterSingleton<IDeviceUserInfoBuilder, DeviceUserInfoBuilder>();
            container.RegisterSingleton<IGoogleAnalyticsConfiguration, GoogleAnalyticsConfiguration>();
            container.RegisterSingleton<IGoogleAnalyticsService, GoogleAnalyticsService>();

            // Problem reports to MantisBT and crash reports to Sentry (020, 005, 021, 022)
            container.RegisterSingleton<IMantisBTConfiguration, MantisBTConfiguration>();
            container.RegisterSingleton<IIssueDataContractFactory, IssueDataContractFactory>();
            container.RegisterSingleton<IMantisBTClient, MantisBTClient>();
            container.RegisterSingleton<ISentryClientConfiguration, SentryClientConfiguration>();
            container.RegisterSingleton<ISentryClient, SentryClient>();
            container.RegisterSingleton<IDeviceInfoProvider, CausDeviceInfoProvider>();
            container.RegisterSingleton<IUserInfoProvider, RegistryUserInfoProvider>();
            container.RegisterSingleton<IReportingService, ReportingService>();
            // Resolved in the constructor for ApplicationLogsDirectory, so this singleton is also
            // created during construction.
            container.RegisterSingleton<IReportingConfiguration, ReportingConfiguration>();
            container.RegisterSingleton<IReportAttachmentFactory, ReportAttachmentFactory>();
            // The composite gets every named appender.
            container.RegisterSingleton<IReportingInfoAppender, DefaultReportingInfoAppender>(nameof(DefaultReportingInfoAppender));
            // This is the unnamed mapping, so a plain Resolve of IReportingInfoAppender, or a
            // constructor parameter of that type, gets the composite rather than the named default
            // appender above.
            container.RegisterSingleton<IReportingInfoAppender, CompositeReportingInfoAppender>();
            container.RegisterSingleton<IReportAttachmentsService, ReportAttachmentsService>();
            container.RegisterSingleton<IReportBuilderFactory, ReportBuilderFactory>();

            // Foundation (026) and the program's strings and icons (008)
            container.RegisterSingleton<IUniversalInstallerResourcesManager, UniversalInstallerResourcesManager>();
            container.RegisterSingleton<IUniversalInstallerFoundationConfiguration, UniversalInstallerFoundationConfiguration>();
            container.RegisterSingleton<ISupportedApplicationsManager, SupportedApplicationsManager>();
            container.RegisterSingleton<IApplicationIconProvider, ApplicationIconProvider>();
            container.RegisterSingleton<IApplicationLauncherFactory, ApplicationLauncherFactory>();
            container.RegisterSingleton<IAppInstallationDiskSpaceManager, AppInstallationDiskSpaceManager>();
            container.RegisterSingleton<IPrerequisitesInstallationService, PrerequisitesInstallationService>();
            container.RegisterSingleton<IAppUninstallCommandFactory, AppUninstallCommandFactory>();
            // The four installed-checkers are registered by name only, with no unnamed mapping.
            // They can be reached as a collection of IApplicationInstalledChecker but not by a
            // single Resolve, and adding a checker means adding another named line.
            container.RegisterSingleton<IApplicationInstalledChecker, ConnectorInstalledChecker>(nameof(ConnectorInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, ConciergeLinkInstalledChecker>(nameof(ConciergeLinkInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, TimeTrackerInstalledChecker>(nameof(TimeTrackerInstalledChecker));
            container.RegisterSingleton<IApplicationInstalledChecker, KeyLinkInstalledChecker>(nameof(KeyLinkInstalledChecker));
            container.RegisterSingleton<IApplicationInstallationService, ApplicationInstallationService>();
            container.RegisterSingleton<IApplicationService, ApplicationService>();
            container.RegisterSingleton<IDriverInstallationService, DriverInstallationService>();
            // On a second start, App resolves this after StartAsync and passes it the command-line
            // arguments; as a singleton it is the same instance every other consumer gets.
            container.RegisterSingleton<IDriverInstallationRequestService, InstallationRequestService>();
            // StartAsync initialises this service and wraps it in UserInteractionTracker. The view
            // models shown here track through TrackerContext.Current, not through the container.
            container.RegisterSingleton<IUiAnalyticsService, UiAnalyticsService>();
            container.RegisterSingleton<IUserSessionService, UserSessionService>();
            // StartAsync awaits InitializeAsync on this instance, and NeedHelpDialogViewModel
            // sends its reports through the same one.
            container.RegisterSingleton<IUiReportingService, UiReportingService>();

            // The program's view-model helpers (007)
            container.RegisterSingleton<IDriverViewModelFactory, DriverViewModelFactory>();
            // RegisterType with no lifetime is transient, so each Resolve builds a new
            // LanguageSelectorViewModel. Each one rebuilds its language list from the shared
            // language service and has no selection until InitializeOrRestore runs.
            container.RegisterType<ILanguageSelectorViewModel, LanguageSelectorViewModel>();
            // Also transient, so each form gets its own instance; NeedHelpDialogViewModel receives
            // such a form as its showing parameter.
            container.RegisterType<IReportingViewModel, ReportingViewModel>();
        }

        /// <summary>
        /// The WPF services, the dialog service and the navigation service over the main window's
        /// region manager, set as NavigationServiceContext.Current, with each page under its region.
        /// </summary>
        public void RegisterUi(IRegionManager regionManager)
        {
            // Resolves through the container each time it is called. View models created by the
            // dialog and navigation services therefore get their dependencies when a view is
            // shown, including types registered after this point.
            Func<Type, object> resolver = type => Container.Resolve(type);
            // One resolver over this program's assembly, shared by the dialog service and the
            // navigation service below.
            var viewViewModelTypeResolver = new ViewViewModelTypeResolver(typeof(CompositionRoot).Assembly);

            // App calls RegisterUi before StartAsync, so any service resolved during start-up that
            // depends on the dispatcher, the measure manager or the keyboard finds a mapping.
            Container.RegisterSingleton<IApplicationDispatcher, WpfApplicationDispatcher>();
            Container.RegisterSingleton<IWpfMeasureManager, WpfMeasureManager>();
            Container.RegisterSingleton<IVirtualKeyboard, VirtualKeyboard>();
            Container.RegisterSingleton<IDialogWindowFactory, DialogWindowFactory>();
            // The window factory is resolved now, not on demand, so it must be registered on the
            // line above. RegisterInstance makes this one DialogService the result of every
            // IDialogService resolve.
            Container.RegisterInstance<IDialogService>(new DialogService(Container.Resolve<IDialogWindowFactory>(), viewViewModelTypeResolver, resolver));

            // Built over the same region manager that App attaches to the main window, so
            // RegionManager.UpdateRegions in the window's Loaded handler connects these
            // registrations to the shell's regions.
            var navigationService = new NavigationService(regionManager, viewViewModelTypeResolver, resolver);
            // ContentRegion holds the two top pages; App navigates it to ApplicationsSelectionView
            // once the window has loaded.
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ContentRegion, typeof(ApplicationsSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ContentRegion, typeof(SettingsView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.SettingsRegion, typeof(GeneralSettingsView));
            // The installation flow runs from consent through the drivers to the result in one
            // region, and application modification has a region of its own below.
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(ConsentView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(ApplicationsInstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(InstallationResultView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(DriversToInstallSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.InstallationRegion, typeof(DriversInstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(ModifyApplicationMainView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversToUninstallSelectionView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversUninstallationView));
            navigationService.RegisterViewWithRegion(UniversalInstallerRegions.ApplicationModificationRegion, typeof(DriversUninstallationResultView));
            // Both are set: the container supplies INavigationService to constructors, while
            // NavigationServiceContext.Current serves static callers such as App's Loaded handler.
            Container.RegisterInstance<INavigationService>(navigationService);
            NavigationServiceContext.Current = navigationService;
        }

        #endregion

        /// <summary>
        /// Sets up the application language before the main window is built, sets the interaction tracker
        /// over the initialised analytics, restores the session the other CymeNia applications share
        /// (which hands the stored device id to the API client), so the first page can load the
        /// applications, and initialises reporting, which attaches the crash handler.
        /// </summary>
        public async Task StartAsync()
        {
            Container.Resolve<IApplicationLanguageService>().SetUpApplicationLanguage();

            var uiAnalyticsService = Container.Resolve<IUiAnalyticsService>();
            // Initialize runs before the tracker is installed, so nothing tracks through
            // TrackerContext.Current ahead of it; both LanguageSelectorViewModel and
            // NeedHelpDialogViewModel call that tracker.
            uiAnalyticsService.Initialize();
            TrackerContext.Current = new UserInteractionTracker(uiAnalyticsService);

            var userSessionService = Container.Resolve<IUserSessionService>();
            // When the session cannot be restored, nothing is logged and start-up goes on without
            // it.
            if (userSessionService.CanRestoreSession)
            {
                // The result is only logged; a false result does not stop start-up.
                var isSessionRestored = await userSessionService.RestoreSessionAsync();
                LoggerContext.Current.Log($"Session restored: {isSessionRestored}.");
            }

            // Awaited last, before App builds the main window, so reporting is set up only after
            // the steps above have completed.
            await Container.Resolve<IUiReportingService>().InitializeAsync();
        }
    }
}
