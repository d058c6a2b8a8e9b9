using System;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.SharedCredentials;
using CymeNia.Tests.Api;
using CymeNia.Tests.Support;
using CymeNia.Tests.Wpf;
using CymeNia.UniversalInstaller.UI;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.ViewModels;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Wpf.Prism;
using Prism.Regions;
using ServerStandIn;
using Unity;
using Xunit;

namespace CymeNia.Tests.Start
{
    /// <summary>
    /// The program's start as App runs it, less its WPF half (CompositionRoot.RegisterUi): the
    /// container, the session the other CymeNia applications share restored against the stand-in,
    /// and the first page loading the applications.
    /// </summary>
    public class StartTests : IDisposable
    {
        private const string SharedCredentialsKey = @"SOFTWARE\CymeNia";

        private readonly RegistryEditor _registryEditor;

        public StartTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            _registryEditor.DeleteRegistryKey(SharedCredentialsKey, RegistryHive.CurrentUser);
        }

        public void Dispose()
        {
            _registryEditor.DeleteRegistryKey(SharedCredentialsKey, RegistryHive.CurrentUser);
            TrackerContext.Current = null;
        }

        [Fact]
        public async Task StartRestoresTheSharedSessionAndTheFirstPageListsTheApplications()
        {
            using (var server = StartServerWithApplications())
            {
                // Another CymeNia application signed in on this machine and registered it.
                var otherApplication = new CymeNiaApiService(new CymeNiaApiServiceConfiguration(), new NewtonsoftJsonSerializer());
                var signIn = await otherApplication.AuthenticateAsync(ApiServer.Username, ApiServer.Password);
                var device = await otherApplication.GetNewDeviceIdAsync("MACHINE_NAME=WS01;HWID=abc", "Front desk");
                var sharedCredentials = new CymeNiaSharedCredentialsStorage(_registryEditor, new NewtonsoftJsonSerializer());
                sharedCredentials.StoreApiRefreshToken(signIn.RefreshToken);
                sharedCredentials.StoreDeviceId(device.Value);
                sharedCredentials.StoreDeviceName("Front desk");

                var page = await StartAndOpenFirstPageAsync(server);

                Assert.IsType<UserInteractionTracker>(TrackerContext.Current);
                Assert.Contains("grant_type=refresh_token", server.ReceivedOn("/connect/token").Last().BodyText);
                Assert.True(sharedCredentials.TryGetApiRefreshToken(out var refreshToken));
                Assert.NotEqual(signIn.RefreshToken, refreshToken);
                Assert.False(page.ShouldShowError);
                // In the program's order, those whose current version the API lists.
                Assert.Equal(new[] { "Connector", "Time Tracker" }, page.Applications.Select(application => application.Name));
                Assert.False(page.InstallCommand.CanExecute(null));
                var request = server.ReceivedOn("/Applications/v2/Applications").Last();
                Assert.Equal(device.Value, request.Headers["device-id"]);
            }
        }

        [Fact]
        public async Task WithoutASharedSessionTheFirstPageShowsTheError()
        {
            using (var server = StartServerWithApplications())
            {
                var page = await StartAndOpenFirstPageAsync(server);

                // The product API refuses the calls without a session.
                Assert.True(page.ShouldShowError);
                Assert.Empty(page.Applications);
            }
        }

        private static StandInServer StartServerWithApplications()
        {
            var server = ApiServer.Start();
            SetApplicationIds(("ConnectorId", 1), ("TimeTrackerId", 2), ("ConciergeLinkId", 3), ("KeyLinkId", 4));
            ApiServer.WriteData(server, "Applications/Applications.json", @"[
                {""Id"": 2, ""Name"": ""Time Tracker"", ""MinVersionId"": null, ""CurrentVersionId"": 20, ""IsActive"": true},
                {""Id"": 1, ""Name"": ""Connector"", ""MinVersionId"": 10, ""CurrentVersionId"": 11, ""IsActive"": true}]");
            ApiServer.WriteData(server, "Applications/Versions.json", $@"[
                {{""Id"": 11, ""ApplicationId"": 1, ""ReleaseDateYMD"": ""2024-06-01"", ""Major"": ""2"", ""Minor"": ""2"", ""Revision"": ""0"", ""BuildNumber"": ""1"",
                  ""InstallUrl"": ""{server.BaseUri}files/Connector.msi""}},
                {{""Id"": 20, ""ApplicationId"": 2, ""ReleaseDateYMD"": ""2023-01-10"", ""Major"": ""1"", ""Minor"": ""0"", ""Revision"": ""0"", ""BuildNumber"": ""3"",
                  ""InstallUrl"": ""{server.BaseUri}files/TimeTracker.msi""}}]");
            ApiServer.WriteData(server, "Applications/VersionDependencies.json", "[]");
            return server;
        }

        /// <summary>
        /// Builds the container and starts as App does; the page's WPF services (dispatcher,
        /// dialogs) are stood in for at their interfaces, the navigation service is the program's
        /// over a region manager without windows. The page is navigated to as the shell's first
        /// page and awaited until its load ends.
        /// </summary>
        private static async Task<ApplicationsSelectionViewModel> StartAndOpenFirstPageAsync(StandInServer server)
        {
            var compositionRoot = new CompositionRoot();
            var container = compositionRoot.Container;
            container.RegisterInstance<INetworkManagerSettings>(new LoopbackNetworkManagerSettings(server.BaseUri));
            container.RegisterInstance<IApplicationDispatcher>(new InlineDispatcher());
            container.RegisterInstance<IDialogService>(new NoDialogService());
            container.RegisterInstance<INavigationService>(new NavigationService(
                new RegionManagerStandIn(UniversalInstallerRegions.ContentRegion), new ViewViewModelTypeResolver(), type => container.Resolve(type)));

            await compositionRoot.StartAsync();

            var page = container.Resolve<ApplicationsSelectionViewModel>();
            page.OnNavigatedTo(new NavigationContext(new NavigationParameters()));
            // The page clears IsLoadingApplications before it fills the list or shows the error.
            for (var waited = 0; !(page.Applications.Any() || page.ShouldShowError) && waited < 200; waited++)
            {
                await Task.Delay(50);
            }

            Assert.False(page.IsLoadingApplications);
            return page;
        }

        private static void SetApplicationIds(params (string Name, int Value)[] ids)
        {
            var settings = Type.GetType("CymeNia.CAUS.ServiceProxies.Properties.Settings, CymeNia.CAUS.ServiceProxies", true).GetProperty("Default").GetValue(null);
            foreach (var (name, value) in ids)
            {
                settings.GetType().GetProperty("Item", new[] { typeof(string) }).SetValue(settings, value, new object[] { name });
            }
        }

        private sealed class InlineDispatcher : IApplicationDispatcher
        {
            public void Invoke(Action action) => action();

            public void BeginInvoke(Action action) => action();
        }

        /// <summary>
        /// Loading the first page opens no dialog.
        /// </summary>
        private sealed class NoDialogService : IDialogService
        {
            public Task ShowDialogAsync(string dialogName, object showingParameter, bool shouldShowOverlay, DialogCancellationToken cancellationToken) =>
                throw new NotSupportedException(dialogName);

            public Task<DialogResult<TResult>> ShowDialogAsync<TResult>(string dialogName, object showingParameter, bool shouldShowOverlay, DialogCancellationToken cancellationToken) =>
                throw new NotSupportedException(dialogName);

            public void HideActiveDialogs() => throw new NotSupportedException();

            public void ShowHiddenDialogs() => throw new NotSupportedException();
        }
    }
}
