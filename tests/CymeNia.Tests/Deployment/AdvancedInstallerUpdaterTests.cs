using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.DownloadManagement;
using CymeNia.Deployment;
using CymeNia.Deployment.AdvancedInstaller;
using CymeNia.Deployment.AdvancedInstaller.Updater;
using Xunit;

namespace CymeNia.Tests.Deployment
{
    public class AdvancedInstallerUpdaterTests
    {
        [Theory]
        [InlineData("1.3.0.0", "1.0.0.0", true, false)]
        [InlineData("1.3.0.0", "1.2.5.0", true, true)]
        [InlineData("1.2.0.0", "1.0.0.0", false, false)]
        public async Task ChecksForAnUpdateWithTheUpdater(string updateVersion, string criticalVersion, bool isAvailable, bool isCritical)
        {
            using (var deployment = new UpdaterDeployment())
            {
                // Sections and Windows line endings are written as an ini-style file. It is
                // published at the files/updates.txt address that updater.ini names as its URL.
                deployment.PublishFile("updates.txt", $"[Update]\r\nVersion={updateVersion}\r\n\r\n[Critical Update]\r\nVersion={criticalVersion}\r\n");
                IApplicationDeploymentManager manager = new AdvancedInstallerApplicationDeploymentManager(deployment.CreateUpdater());

                var result = await manager.CheckForUpdateAsync();

                Assert.True(manager.IsNetworkDeployed);
                // CurrentVersion matches the ApplicationVersion written to updater.ini by the
                // deployment.
                Assert.Equal(new Version(1, 2, 0, 0), manager.CurrentVersion);
                Assert.True(result.IsSuccessful);
                Assert.Equal(isAvailable, result.Result.IsUpdateAvailable);
                Assert.Equal(isCritical, result.Result.IsCritical);
                // Version is set only when an update is available and stays null otherwise.
                Assert.Equal(isAvailable ? Version.Parse(updateVersion) : null, result.Result.Version);
                // Each check is expected to make exactly one request for updates.txt.
                Assert.Single(deployment.Server.ReceivedOn("/files/updates.txt"));
            }
        }

        [Fact]
        public async Task CheckWithoutTheUpdaterIsUnsuccessful()
        {
            using (var deployment = new UpdaterDeployment(withUpdater: false))
            {
                IApplicationDeploymentManager manager = new AdvancedInstallerApplicationDeploymentManager(deployment.CreateUpdater());

                var result = await manager.CheckForUpdateAsync();

                // Without updater.exe the manager reports no network deployment, no current
                // version and an unsuccessful check, although updater.ini is still written.
                Assert.False(manager.IsNetworkDeployed);
                Assert.Null(manager.CurrentVersion);
                Assert.False(result.IsSuccessful);
            }
        }

        [Fact]
        public async Task DownloadsTheUpdateWithProgressAndKnowsItIsDownloaded()
        {
            using (var deployment = new UpdaterDeployment())
            {
                var installerUri = deployment.PublishInstaller("Setup.exe");
                IAdvancedInstallerUpdater updater = deployment.CreateUpdater();
                var progress = new List<int>();
                var states = new List<DownloadingState>();
                updater.DownloadingProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
                updater.DownloadingStateChanged += (sender, e) => states.Add(e.NewState);
                var version = new Version(1, 3, 0, 0);

                // Before the download, the installer is not reported as downloaded for version
                // 1.3.0.0.
                Assert.False(await updater.CheckForUpdateDownloaded(installerUri, version));
                var result = await updater.DownloadUpdateAsync(installerUri);

                Assert.Equal(DownloadResult.Completed, result);
                Assert.Equal(100, progress.Last());
                Assert.Contains(DownloadingState.Downloading, states);
                // The installer is saved, under its own file name, in an Update subfolder of the
                // downloads folder set in updater.ini.
                Assert.True(File.Exists(Path.Combine(deployment.DownloadsFolder, "Update", "Setup.exe")));
                Assert.True(await updater.CheckForUpdateDownloaded(installerUri, version));
                Assert.False(await updater.CheckForUpdateDownloaded(installerUri, new Version(1, 4)));
                Assert.False(await updater.CheckForUpdateDownloaded(installerUri, version, true));
            }
        }

        [Fact]
        public async Task DownloadOfAMissingInstallerFails()
        {
            using (var deployment = new UpdaterDeployment())
            {
                // A file missing from the server ends the download with DownloadResult.Failed
                // rather than an exception.
                var result = await deployment.CreateUpdater().DownloadUpdateAsync(new Uri(deployment.Server.BaseUri, "files/Missing.exe"), true);

                Assert.Equal(DownloadResult.Failed, result);
            }
        }

        [Fact]
        public async Task StartsTheUpdateInstallWithTheUpdater()
        {
            using (var deployment = new UpdaterDeployment())
            {
                IApplicationDeploymentManager manager = new AdvancedInstallerApplicationDeploymentManager(deployment.CreateUpdater());

                Assert.True(await manager.StartUpdateAsync());
                // Without an argument, StartUpdateAsync starts updater.exe with /silentall
                // -reducedgui. With true it uses /silentcritical -reducedgui. UpdaterCalls waits
                // until the expected number of lines is logged, so the second call's line is the
                // last of two.
                Assert.Equal(new[] { "/silentall -reducedgui" }, deployment.UpdaterCalls(1));
                Assert.True(await manager.StartUpdateAsync(true));
                Assert.Equal("/silentcritical -reducedgui", deployment.UpdaterCalls(2).Last());
            }
        }

        [Fact]
        public async Task InstallUsesAGivenUpdateConfiguration()
        {
            using (var deployment = new UpdaterDeployment())
            {
                var betaUri = new Uri(deployment.Server.BaseUri, "files/beta.txt");
                IAdvancedInstallerUpdater updater = deployment.CreateUpdater();

                Assert.True(await updater.StartUpdateAsync(true, betaUri));

                // Passing a configuration address adds -url followed by that address after the
                // critical-install switches.
                Assert.Equal(new[] { "/silentcritical -reducedgui -url " + betaUri }, deployment.UpdaterCalls(1));
            }
        }
    }
}
