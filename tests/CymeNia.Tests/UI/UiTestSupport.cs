/*
 * Builds the program's own container and then replaces the services that reach outside the process
 * or need WPF with recording or in-memory versions, so view models resolve as in the program but
 * run on the test thread against a local HTTP server. Navigation and Dialogs record what view
 * models request: Navigation forwards parameters to registered pages, and Dialogs returns queued
 * answers. TrackedAnalytics appends tracked events to a shared list. Order matters: settings are
 * written before the composition root is built, and instances registered after it override its
 * registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common;
using CymeNia.Common.Configuration;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty;
using CymeNia.Tests.Api;
using CymeNia.Tests.Foundation;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using Prism.Regions;
using ServerStandIn;
using Unity;

namespace CymeNia.Tests.UI
{
    /// <summary>
    /// The program's container (its composition root) over the stand-in server and Mono's
    /// registry. Replaced: process starts, the MSI API, the Windows folders and event logs, the
    /// public sites of the network check, and what needs WPF: dialogs, regions, the UI thread, the
    /// driver images.
    /// </summary>
    internal sealed class UiServices : IDisposable
    {
        /// <summary>
        /// Started together with the services and stopped by Dispose.
        /// </summary>
        public readonly StandInServer Server = ApiServer.Start();
        public readonly SetupLauncher Launcher = new SetupLauncher();
        /// <summary>
        /// One object answers both product-code and upgrade-code lookups, so tests register
        /// installed products in a single dictionary.
        /// </summary>
        public readonly InstalledMsiProducts MsiProducts = new InstalledMsiProducts();
        public readonly Navigation Navigation = new Navigation();
        public readonly Dialogs Dialogs = new Dialogs();
        /// <summary>
        /// Shared with TrackedAnalytics, which appends to it; tests read it directly.
        /// </summary>
        public readonly List<string> Tracked = new List<string>();
        public readonly IUnityContainer Container;

        public UiServices()
        {
            // Set before the composition root is built, so anything it reads while being
            // constructed already sees the temporary registry and folder.
            TestEnvironment.UseTemporaryRegistry();
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            // The replaced network check settings point at this path below, so an answer must be
            // present there.
            ApiServer.WriteData(Server, "files/ping", "pong");
            // The product API's ids of the applications, which App.config leaves at 011's default 0.
            foreach (var (name, id) in new[] { ("ConnectorId", 1), ("ConciergeLinkId", 2), ("TimeTrackerId", 3), ("KeyLinkId", 4) })
            {
                // These ids match the Id fields of the catalogue that OfferApplications writes.
                ApplicationSettings.Set(typeof(CymeNiaApiService), name, id);
            }

            // Only the container is kept; StartAsync is not called on this root.
            Container = new CompositionRoot().Container;
            // No CymeNia application installed, whatever other tests left in the machine hive.
            Resolve<IRegistryEditor>().DeleteRegistryKey(@"SOFTWARE\CymeNia", RegistryHive.LocalMachine);
            // Registered after the root is built, so Unity resolves these instances in place of
            // the root's registrations.
            Container.RegisterInstance<ILauncher>(Launcher);
            Container.RegisterInstance<IProductCodeInfoViewer>(MsiProducts);
            Container.RegisterInstance<IUpgradeCodeInfoViewer>(MsiProducts);
            Container.RegisterInstance<IEnvironmentInfoService>(new TemporaryWindowsFolders(TestEnvironment.CreateTemporaryFolder()));
            Container.RegisterInstance<IEventLogManager>(new ExportedEventLogs());
            Container.RegisterInstance<INetworkManagerSettings>(new LoopbackNetworkManagerSettings(new Uri(Server.BaseUri, "files/ping")));
            Container.RegisterInstance<IDialogService>(Dialogs);
            Container.RegisterInstance<INavigationService>(Navigation);
            Container.RegisterInstance<IApplicationDispatcher>(new UiThread());
            // The installation service is resolved after the MSI viewers are replaced, so the
            // driver entries see the products that tests register.
            Container.RegisterInstance<IDriverViewModelFactory>(new DriverViewModelsWithoutImages(Container.Resolve<IThirdPartyInstallationService>()));
            // A process-wide tracker: each new UiServices replaces it with one writing to its own
            // list.
            TrackerContext.Current = new UserInteractionTracker(new TrackedAnalytics(Tracked));
        }

        /// <summary>
        /// Unity also builds concrete types that were never registered, which is how the tests
        /// obtain view models.
        /// </summary>
        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>
        /// The product API offers ConciergeLink, Connector (whose version needs TimeTracker 2.0),
        /// TimeTracker, KeyLink without its current version, and an application the installer does
        /// not support.
        /// </summary>
        public void OfferApplications()
        {
            // Ids link the three files: each application's CurrentVersionId names an entry in
            // Versions.json, and each version's ApplicationId points back to its application.
            ApiServer.WriteData(Server, "Applications/Applications.json", @"[
                {""Id"": 1, ""Name"": ""Connector"", ""CurrentVersionId"": 11, ""IsActive"": true},
                {""Id"": 3, ""Name"": ""Time Tracker"", ""CurrentVersionId"": 31, ""IsActive"": true},
                {""Id"": 9, ""Name"": ""Other"", ""CurrentVersionId"": 91, ""IsActive"": true},
                {""Id"": 4, ""Name"": ""KeyLink"", ""CurrentVersionId"": 49, ""IsActive"": true},
                {""Id"": 2, ""Name"": ""ConciergeLink"", ""CurrentVersionId"": 21, ""IsActive"": true}]");
            ApiServer.WriteData(Server, "Applications/Versions.json", @"[
                {""Id"": 11, ""ApplicationId"": 1, ""ReleaseDateYMD"": ""2024-06-01"", ""InstallUrl"": ""https://files.example/setup.msi"", ""Major"": ""5"", ""Minor"": ""1"", ""Revision"": ""0"", ""BuildNumber"": ""0""},
                {""Id"": 21, ""ApplicationId"": 2, ""ReleaseDateYMD"": ""2024-02-01"", ""InstallUrl"": ""https://files.example/setup.msi"", ""Major"": ""2"", ""Minor"": ""1"", ""Revision"": ""0"", ""BuildNumber"": ""0""},
                {""Id"": 31, ""ApplicationId"": 3, ""ReleaseDateYMD"": ""2023-01-10"", ""InstallUrl"": ""https://files.example/setup.msi"", ""Major"": ""2"", ""Minor"": ""0"", ""Revision"": ""0"", ""BuildNumber"": ""0""},
                {""Id"": 41, ""ApplicationId"": 4, ""ReleaseDateYMD"": ""2023-05-10"", ""InstallUrl"": ""https://files.example/setup.msi"", ""Major"": ""1"", ""Minor"": ""2"", ""Revision"": ""0"", ""BuildNumber"": ""0""},
                {""Id"": 91, ""ApplicationId"": 9, ""ReleaseDateYMD"": ""2023-05-10"", ""InstallUrl"": ""https://files.example/setup.msi"", ""Major"": ""1"", ""Minor"": ""0"", ""Revision"": ""0"", ""BuildNumber"": ""0""}]");
            // Minimum and maximum are both 31, so version 11 requires application 3 at exactly
            // version 31.
            ApiServer.WriteData(Server, "Applications/VersionDependencies.json", @"[
                {""ApplicationVersionId"": 11, ""DependsOnApplicationId"": 3, ""MinDependsOnVersionId"": 31, ""MaxDependsOnVersionId"": 31}]");
        }

        /// <summary>
        /// Uses the credentials that the API server accepts; tests call it before loading
        /// applications.
        /// </summary>
        public Task SignInAsync() => Resolve<ICymeNiaApiService>().AuthenticateAsync(ApiServer.Username, ApiServer.Password);

        public void Dispose() => Server.Dispose();

        /// <summary>
        /// Polls every 20 ms at most 500 times, about ten seconds, and returns either way without
        /// throwing, so the asserts that follow report a timeout.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(20);
            }
        }
    }

    /// <summary>
    /// Stands in for the region navigation, which needs windows: records each navigation and hands
    /// its parameter to the page's view model, as NavigationService does.
    /// </summary>
    internal sealed class Navigation : INavigationService
    {
        /// <summary>
        /// Region is null for GoBack; Parameter is the value of the single navigation parameter, or
        /// null when none was passed.
        /// </summary>
        public readonly List<(string Region, string Target, object Parameter)> Calls = new List<(string, string, object)>();
        /// <summary>
        /// Keyed by view name; navigations to any other target are only recorded.
        /// </summary>
        public readonly Dictionary<string, INavigationAware> Pages = new Dictionary<string, INavigationAware>();

        /// <summary>
        /// Declared for the interface only; nothing here raises them.
        /// </summary>
        public event EventHandler<NavigationEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Last throws InvalidOperationException if no navigation has been recorded yet.
        /// </summary>
        public object Last => Calls.Last().Parameter;

        public bool Navigate(string regionName, string target, params KeyValuePair<string, object>[] parameters)
        {
            // SingleOrDefault yields the default pair, and so a null value, when no parameter is
            // passed, and throws when there is more than one.
            Calls.Add((regionName, target, parameters.SingleOrDefault().Value));
            var navigationParameters = new NavigationParameters();
            // Rebuilt under the same keys, so a page reads them as it would from a Prism
            // navigation.
            parameters.ToList().ForEach(parameter => navigationParameters.Add(parameter.Key, parameter.Value));
            if (Pages.TryGetValue(target, out var page))
            {
                page.OnNavigatedTo(new NavigationContext(navigationParameters));
            }

            // Reports success for any target, registered or not.
            return true;
        }

        /// <summary>
        /// Members that are not recorded throw NotSupportedException, so a call to one fails the
        /// test at once.
        /// </summary>
        public bool Navigate(string target, params KeyValuePair<string, object>[] parameters) => throw new NotSupportedException();
        public void RegisterViewWithRegion(string regionName, Type viewType, Type parentView = null) => throw new NotSupportedException();
        public string GetActiveViewNameBy(string regionName) => throw new NotSupportedException();
        public bool GoBack()
        {
            // This overload takes no region, so the call is recorded with a null region and
            // parameter.
            Calls.Add((null, nameof(GoBack), null));
            return true;
        }

        public void ClearNavigationHistory() => throw new NotSupportedException();
        /// <summary>
        /// Only the overload with a region is recorded; the settings test expects it just before
        /// GoBack.
        /// </summary>
        public void ClearNavigationHistory(string regionName) => Calls.Add((regionName, nameof(ClearNavigationHistory), null));
        public void RemoveLastPageFromHistory(string regionName) => throw new NotSupportedException();
        public string PreviewViewName(string regionName) => throw new NotSupportedException();
        public void DefineRegionSortComparison(string regionName, Comparison<object> comparison) => throw new NotSupportedException();
    }

    /// <summary>
    /// Stands in for the dialog windows: records each dialog shown and answers with the next of
    /// the given answers; a dialog without a result closes at once.
    /// </summary>
    internal sealed class Dialogs : IDialogService
    {
        public readonly List<(string Name, object Parameter)> Shown = new List<(string, object)>();
        /// <summary>
        /// Tests enqueue answers before a dialog with a result is shown; an empty queue makes
        /// Dequeue throw, and an answer of the wrong type fails the cast.
        /// </summary>
        public readonly Queue<object> Answers = new Queue<object>();

        public Task ShowDialogAsync(string dialogName, object showingParameter = null, bool shouldShowOverlay = true, DialogCancellationToken cancellationToken = null)
        {
            Shown.Add((dialogName, showingParameter));
            // Completes at once, so awaiting code continues as if the dialog had already closed.
            return Task.CompletedTask;
        }

        public Task<DialogResult<TResult>> ShowDialogAsync<TResult>(string dialogName, object showingParameter = null, bool shouldShowOverlay = true, DialogCancellationToken cancellationToken = null)
        {
            Shown.Add((dialogName, showingParameter));
            // Answers are consumed in order, one per dialog that returns a result.
            return Task.FromResult(DialogResult<TResult>.CreateWithResult((TResult)Answers.Dequeue()));
        }

        public void HideActiveDialogs() => throw new NotSupportedException();
        public void ShowHiddenDialogs() => throw new NotSupportedException();
    }

    /// <summary>
    /// Stands in for the WPF dispatcher: the test's thread is the UI thread.
    /// </summary>
    internal sealed class UiThread : IApplicationDispatcher
    {
        /// <summary>
        /// Both run the action synchronously, so work passed to BeginInvoke is done before the call
        /// returns.
        /// </summary>
        public void Invoke(Action action) => action();
        public void BeginInvoke(Action action) => action();
    }

    /// <summary>
    /// Records what the tracker hands to analytics (the collector itself is tested with 026).
    /// </summary>
    internal sealed class TrackedAnalytics : IUiAnalyticsService
    {
        private readonly List<string> _tracked;

        /// <summary>
        /// Keeps the caller's list, so entries appear in UiServices.Tracked.
        /// </summary>
        public TrackedAnalytics(List<string> tracked) => _tracked = tracked;

        public void Initialize()
        {
        }

        /// <summary>
        /// Views are recorded as "view" and the name; the path is ignored.
        /// </summary>
        public void TrackView(string path, string name) => _tracked.Add("view " + name);

        /// <summary>
        /// Actions are recorded as action and label joined by a space, so a null label leaves a
        /// trailing space; category, view and value are ignored.
        /// </summary>
        public void TrackAction(string actionCategory, string action, string viewPath, string viewName, string label = null, int value = 0) =>
            _tracked.Add($"{action} {label}");
    }

    /// <summary>
    /// DriverViewModelFactory gives the Ambir scanners a WPF BitmapImage, which Mono cannot load
    /// (no PresentationCore): the same view models without that image, named from the same
    /// resources, installed state from the same service.
    /// </summary>
    internal sealed class DriverViewModelsWithoutImages : IDriverViewModelFactory
    {
        /// <summary>
        /// One entry per supported driver, so CreateFrom throws KeyNotFoundException for any other
        /// value; each scanner model gets its own model name rather than a group name.
        /// </summary>
        private static readonly Dictionary<ThirdParties, string> Names = new Dictionary<ThirdParties, string>
        {
            { ThirdParties.AmbirDs687IdCardScanner, UniversalInstallerResources.AmbirDs687ModelName },
            { ThirdParties.AmbirDs687ixIdCardScanner, UniversalInstallerResources.AmbirDs687ixModelName },
            { ThirdParties.DigitalPersonaFingerprint, UniversalInstallerResources.FingerprintReader },
            { ThirdParties.DymoLabelPrinter, UniversalInstallerResources.LabelPrinter },
            { ThirdParties.EpsonReceiptPrinter, UniversalInstallerResources.ReceiptPrinter },
            { ThirdParties.MotorolaCoreScanner, UniversalInstallerResources.BarcodeScanner },
            { ThirdParties.SignaturePad, UniversalInstallerResources.SignaturePad },
            { ThirdParties.Way2CallDialer, UniversalInstallerResources.AutoDialer }
        };

        private readonly IThirdPartyInstallationService _thirdPartyInstallationService;

        /// <summary>
        /// Receives the service that UiServices resolves after the MSI viewers are replaced.
        /// </summary>
        public DriverViewModelsWithoutImages(IThirdPartyInstallationService thirdPartyInstallationService) =>
            _thirdPartyInstallationService = thirdPartyInstallationService;

        /// <summary>
        /// The installed state is evaluated once, when the entry is created, and passed in as a
        /// bool.
        /// </summary>
        public DriverViewModel CreateFrom(ThirdParties thirdParty) =>
            new DriverViewModel(thirdParty, Names[thirdParty], _thirdPartyInstallationService.CheckIfThirdPartyInstalled(thirdParty));
    }
}
