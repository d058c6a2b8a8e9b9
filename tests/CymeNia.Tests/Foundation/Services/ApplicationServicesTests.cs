/*
 * Drives the program's application, installation and session services, built by
 * FoundationServices, against a local HTTP test server and a temporary registry. Most tests follow
 * the order in LoadAsync: publish the catalogue, sign in through another client so a refresh token
 * sits in the shared credentials, restore the session, then load. The load needs the session's
 * token. The loaded controllers then go to the installation service or to their own
 * UninstallAsync. Meanwhile the launcher's Run delegate picks each setup's exit code and can
 * change the registry the way a real setup would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CymeNia.Tests.Api;
using CymeNia.Tests.Installation;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.Connector.Monitoring.ConnectorMonitoring;
using Xunit;
using MonitoredService = CymeNia.Connector.Monitoring.ConnectorMonitoring.ApplicationService;

namespace CymeNia.Tests.Foundation.Services
{
    /// <summary>
    /// xunit makes one instance per test method, so each test gets its own services, server and
    /// registry state.
    /// </summary>
    public sealed class ApplicationServicesTests : IDisposable
    {
        private readonly FoundationServices _services = new FoundationServices();

        /// <summary>
        /// FoundationServices.Dispose deletes the registry keys the services wrote and stops the
        /// server, so no test sees another's marks.
        /// </summary>
        public void Dispose() => _services.Dispose();

        /// <summary>
        /// The program's start: the session another CymeNia application left, then the load.
        /// </summary>
        private async Task<IReadOnlyCollection<IApplicationController>> LoadAsync()
        {
            // The catalogue has to be on the server before the load asks for it. Without the
            // sign-in, RestoreSessionAsync returns false, as the last test shows.
            _services.PublishApplications();
            _services.SignInElsewhere();
            Assert.True(await _services.Session.RestoreSessionAsync());
            var result = await _services.Applications.GetApplicationsAsync();
            Assert.True(result.IsSuccessful);
            // Ordering by the SupportedApplication enum puts Connector first and ConciergeLink
            // last, which First() and Last() in the tests rely on. The catalogue's third
            // application is not returned, as the two-element check below shows.
            return result.Result.OrderBy(application => application.SupportedApplication).ToList();
        }

        [Fact]
        public async Task LoadsSupportedApplicationsWithInstalledAndAvailableVersionsAndDependencies()
        {
            _services.MarkConnectorInstalled("2.1.0.7");

            var applications = await LoadAsync();

            var connector = applications.First();
            var conciergeLink = applications.Last();
            Assert.Equal(new[] { SupportedApplication.Connector, SupportedApplication.ConciergeLink }, applications.Select(a => a.SupportedApplication).ToArray());
            Assert.Equal(("Connector", "Concierge Link"), (connector.Name, conciergeLink.Name));
            Assert.Equal("ConciergeLinkInstall.log", conciergeLink.InstallationLogFileName);
            Assert.NotEmpty(connector.Icon);
            var installed = connector.GetInstalledVersion().Result;
            Assert.Equal((new Version(2, 1, 0, 7), new DateTime(2024, 3, 5)), (installed.Version, installed.ReleaseDate));
            var available = connector.GetAvailableVersion().Result;
            Assert.Equal((new Version(2, 2, 0, 1), new Uri(_services.Server.BaseUri, "files/connector.msi")), (available.Version, available.InstallUri));
            Assert.Empty(available.Dependencies);
            // ConciergeLink has no registry key here, so asking for its installed version gives an
            // unsuccessful result.
            Assert.False(conciergeLink.GetInstalledVersion().IsSuccessful);
            Assert.Equal(new Version(1, 1, 0, 0), conciergeLink.GetAvailableVersion().Result.Version);

            // Concierge Link needs exactly the current Connector: the very controller of this load.
            var dependency = conciergeLink.GetAvailableVersion().Result.Dependencies.Single();
            Assert.Same(connector, dependency.DependsOnApplication);
            Assert.Equal(new Version(2, 2, 0, 1), dependency.MinDependencyVersion.Version);
            Assert.True(dependency.CheckIfShouldBeInstalled());
            Assert.True(dependency.CheckIfCanBeInstalled());
            // Catalogue requests carry the session's access token as a Bearer header. "ey" is how
            // a base64url-encoded JSON header, as in a JWT, starts.
            Assert.StartsWith("Bearer ey", _services.Server.ReceivedOn("/Applications/v2/Versions").Last().Headers["Authorization"]);
        }

        [Fact]
        public async Task InstalledVersionsInAndOutOfTheDependencyRange()
        {
            // No Connector is marked before the load. The changing results below show that the
            // registry is read again on each GetInstalledVersion call.
            var applications = await LoadAsync();
            var connector = applications.First();
            var dependency = applications.Last().GetAvailableVersion().Result.Dependencies.Single();

            // An installed version the API lists comes with its release date.
            _services.MarkConnectorInstalled("2.2.0.1");
            Assert.Equal(new DateTime(2024, 6, 1), connector.GetInstalledVersion().Result.ReleaseDate);
            Assert.False(dependency.CheckIfShouldBeInstalled());

            // A version the API does not list is known by its number only.
            _services.MarkConnectorInstalled("2.3");
            var installed = connector.GetInstalledVersion().Result;
            // "2.3" parses to a two-part Version. With no catalogue entry for it, ReleaseDate
            // stays default.
            Assert.Equal((new Version(2, 3), default(DateTime)), (installed.Version, installed.ReleaseDate));
            Assert.True(dependency.CheckIfShouldBeInstalled());
        }

        [Fact]
        public async Task FailedLoadIsAnUnsuccessfulResult()
        {
            _services.PublishApplications();

            // Without a session the API refuses the load.
            Assert.False((await _services.Applications.GetApplicationsAsync()).IsSuccessful);

            // A version with an install address that is no URL leaves its application without an
            // available version, not the load without a result.
            ApiServer.WriteData(_services.Server, "Applications/Versions.json", File.ReadAllText(Path.Combine(_services.Server.DataFolder, "Applications", "Versions.json"))
                .Replace(_services.Server.BaseUri + "files/conciergelink.msi", "conciergelink.msi"));
            _services.SignInElsewhere();
            Assert.True(await _services.Session.RestoreSessionAsync());
            // There is no ToList here, so First and Last each enumerate the ordering over the same
            // result again.
            var applications = (await _services.Applications.GetApplicationsAsync()).Result.OrderBy(application => application.SupportedApplication);
            Assert.True(applications.First().GetAvailableVersion().IsSuccessful);
            Assert.False(applications.Last().GetAvailableVersion().IsSuccessful);

            // With the server stopped, the load fails at the transport. The service reports that
            // as an unsuccessful result; the await would throw otherwise.
            _services.Server.Dispose();
            Assert.False((await _services.Applications.GetApplicationsAsync()).IsSuccessful);
        }

        [Fact]
        public async Task InstallsApplicationsInOrderWithProgressAndResults()
        {
            // Concierge Link's SQL Server instance is there already, so only the two setups run.
            _services.RegistryEditor.SetRegistryValue(FoundationServices.ConciergeLinkSqlKey, "CurrentVersion", "12.0.2000.8");
            // These names match the InstallUrl of each application's current version in the
            // catalogue.
            _services.ServeFile("connector.msi", Encoding.ASCII.GetBytes("Connector 2.2"));
            _services.ServeFile("conciergelink.msi", Encoding.ASCII.GetBytes("Concierge Link 1.1"));
            var setups = new List<string>();
            // A fake msiexec that records which downloaded content went to which setup and where
            // that setup was told to log.
            _services.Launcher.Run = (path, arguments) =>
            {
                // /i installs the package, /qb gives basic UI and /l*v writes a verbose log. Group
                // 1 is the MSI path and group 2 is the log path.
                var match = Regex.Match(arguments, @"^/i ""(.+\.msi)"" /qb /l\*v ""(.+)""$");
                setups.Add(path + ": " + File.ReadAllText(match.Groups[1].Value) + " > " + match.Groups[2].Value);
                return 0;
            };
            var applications = await LoadAsync();
            var reports = new List<ApplicationsInstallationProgress>();

            // Every report the service sends passes through reports.Add.
            var result = await _services.Installation.InstallApplicationsAsync(applications, new ProgressRecorder<ApplicationsInstallationProgress>(reports.Add));

            Assert.Equal(applications, result.InstalledApplications);
            Assert.Empty(result.FailedToInstallApplications);
            // Each setup logs into LocalAppData under the controller's log file name. The
            // Connector's log has its own name, and ConciergeLink's matches its
            // InstallationLogFileName.
            Assert.Equal(new[]
            {
                "msiexec.exe: Connector 2.2 > " + Path.Combine(_services.LocalAppData, "ConnectorByCymeNiaInstall.log"),
                "msiexec.exe: Concierge Link 1.1 > " + Path.Combine(_services.LocalAppData, "ConciergeLinkInstall.log")
            }, setups);
            // Distinct folds the repeated percentage reports into one line per application and
            // state. The trailing count is how many applications had finished when the report went
            // out: 0 during the first and 1 during the second.
            Assert.Equal(new[]
            {
                "Connector 2.2.0.1 Downloading 0", "Connector 2.2.0.1 Installing 0",
                "Concierge Link 1.1.0.0 Downloading 1", "Concierge Link 1.1.0.0 Installing 1"
            }, reports.Select(r => $"{r.CurrentlyInstallingApplication.Name} {r.CurrentlyInstallingApplicationVersion.Version} {r.CurrentlyInstallingApplicationState} {r.InstalledApplications.Count}").Distinct());
            Assert.Contains(reports, r => r.CurrentlyDownloadingApplicationProgressPercentage == 100);
            // No MSI path given to msiexec still exists afterwards, so each download is gone once
            // its setup has run.
            Assert.DoesNotContain(_services.Launcher.Calls, call => File.Exists(Regex.Match(call, @"/i ""(.+?)""").Groups[1].Value));
        }

        [Fact]
        public async Task FailingDownloadAndCancelledSetupAreFailures()
        {
            _services.RegistryEditor.SetRegistryValue(FoundationServices.ConciergeLinkSqlKey, "CurrentVersion", "12.0.2000.8");
            // Only ConciergeLink's file is served. The fake launcher never reads its single byte.
            _services.ServeFile("conciergelink.msi", new byte[] { 1 });
            // Windows Installer's exit code when the user cancels.
            _services.Launcher.Run = (path, arguments) => 1602;
            var applications = await LoadAsync();
            var reports = new List<ApplicationsInstallationProgress>();

            var result = await _services.Installation.InstallApplicationsAsync(applications, new ProgressRecorder<ApplicationsInstallationProgress>(reports.Add));

            Assert.Empty(result.InstalledApplications);
            // Both fail: the Connector while downloading, and ConciergeLink because every launch
            // returns 1602.
            Assert.Equal(applications, result.FailedToInstallApplications);
            // Only ConciergeLink's setup is launched. The Connector never gets past its download,
            // and ConciergeLink is still tried even though its dependency failed.
            Assert.Single(_services.Launcher.Calls);
            // The Connector's file is not on the server: it fails while downloading.
            Assert.Equal(ApplicationInstallationState.Downloading, reports.Last(r => r.CurrentlyInstallingApplication == applications.First()).CurrentlyInstallingApplicationState);
            // The last report was sent before ConciergeLink's setup failed, so it lists only the
            // Connector as failed. The full outcome is in the result.
            Assert.Same(applications.First(), reports.Last().FailedToInstallApplications.Single());
        }

        [Fact]
        public async Task UninstallsAnApplicationAndTellsTheConnectorMonitor()
        {
            _services.MarkConnectorInstalled("2.2.0.1");
            // This makes the Connector known to the installed-product lookup as well as to the
            // registry.
            _services.MsiProducts.VersionsByNameOrUpgradeCode["Connector"] = "2.2.0.1";
            _services.Launcher.Run = (path, arguments) =>
            {
                // The fake uninstall removes the key the way a setup would, so GetInstalledVersion
                // fails afterwards.
                _services.RegistryEditor.DeleteRegistryKey(FoundationServices.ConnectorKey);
                return 0;
            };
            var connector = (await LoadAsync()).First();

            Assert.True(await connector.UninstallAsync());

            Assert.Equal(new[] { "msiexec.exe /x {Connector} /qb" }, _services.Launcher.Calls);
            Assert.False(connector.GetInstalledVersion().IsSuccessful);
            // A successful uninstall leaves a stop record with reason Uninstall for the Connector
            // service in the monitoring storage.
            Assert.True(_services.MonitoringStorage.TryGetStopInfo(MonitoredService.Connector, out var stopInfo));
            Assert.Equal(ApplicationServiceStopReason.Uninstall, stopInfo.StopReason);

            // A failed uninstall takes the stop reason back.
            _services.MarkConnectorInstalled("2.2.0.1");
            // A nonzero exit code, and the launcher leaves the key in place, so the Connector
            // stays installed.
            _services.Launcher.Run = (path, arguments) => 1603;
            Assert.False(await connector.UninstallAsync());
            Assert.False(_services.MonitoringStorage.TryGetStopInfo(MonitoredService.Connector, out _));
            Assert.True(connector.GetInstalledVersion().IsSuccessful);
        }

        [Fact]
        public async Task RestoresTheSharedSessionAndRaisesSessionExpiredWhenRefused()
        {
            // The shared credentials hold nothing yet, so there is nothing to restore.
            Assert.False(_services.Session.CanRestoreSession);
            Assert.False(await _services.Session.RestoreSessionAsync());

            _services.SignInElsewhere();
            // The token is read before the restore so it can be compared with the one the restore
            // writes.
            _services.Storage.TryGetApiRefreshToken(out var sharedToken);
            Assert.True(_services.Session.CanRestoreSession);
            Assert.True(await _services.Session.RestoreSessionAsync());

            // Refresh tokens are good once: the new one is shared in its place, with the user.
            _services.Storage.TryGetApiRefreshToken(out var renewedToken);
            Assert.NotEqual(sharedToken, renewedToken);
            Assert.True(_services.Storage.TryGetUserInfo(out var user));
            // Id 42 and the username come from the test server's user data.
            Assert.Equal((42, ApiServer.Username), (user.Id, user.Username));

            var expired = 0;
            _services.Session.SessionExpired += (sender, e) => expired++;
            // Deleting the server's stored refresh tokens makes it refuse the renewed token on the
            // next restore.
            Directory.Delete(Path.Combine(_services.Server.DataFolder, "signin", "refresh_tokens"), true);

            Assert.False(await _services.Session.RestoreSessionAsync());
            // One refused restore raises SessionExpired exactly once.
            Assert.Equal(1, expired);
        }
    }
}
