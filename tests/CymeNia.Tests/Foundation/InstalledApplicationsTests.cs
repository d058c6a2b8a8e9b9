/*
 * Tests what the installer learns about CymeNia applications on the machine, using the real
 * registry editor redirected to a temporary registry and temporary folders as install locations.
 * Register writes the Version and Path values that the installed-version checkers and launchers
 * read, and ApplicationStarts records each launch instead of starting a process. The tests cover
 * per-user against machine-wide registration, uninstall commands that store a stop reason in
 * connector monitoring storage, free-space checks against configured limits, and icon lookup
 * through a fixed id mapping. Dispose deletes the two current-user keys the tests write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CymeNia.Common.DiskSpaceManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Connector.Monitoring.ConnectorMonitoring;
using CymeNia.Tests.Support;
using Application = CymeNia.UniversalInstaller.DomainModel.Entities.Application;
using CymeNia.UniversalInstaller.Foundation.ApplicationIcons;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.Checkers;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions;
using CymeNia.UniversalInstaller.Foundation.ApplicationLaunching;
using CymeNia.UniversalInstaller.Foundation.DiskSpaceManagement;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Resources;
using Xunit;

namespace CymeNia.Tests.Foundation
{
    /// <summary>
    /// What the installer knows of the CymeNia applications on the machine: installed versions,
    /// starts, uninstall steps, free space and icons.
    /// </summary>
    public class InstalledApplicationsTests : IDisposable
    {
        private const string ConciergeLinkKey = @"SOFTWARE\CymeNia\ConciergeLink";
        private const string ConnectorKey = @"SOFTWARE\CymeNia\CymeNia Connector";

        private readonly RegistryEditor _registryEditor;
        private readonly FileManager _fileManager = new FileManager();
        private readonly ApplicationStarts _starts = new ApplicationStarts();
        /// <summary>
        /// The factory shares the recorder, registry editor and file manager, so launches resolved
        /// through the registry land in _starts.
        /// </summary>
        private readonly ApplicationLauncherFactory _launchers;

        public InstalledApplicationsTests()
        {
            // Must run before the RegistryEditor is created so every read and write goes to the
            // temporary registry.
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            _launchers = new ApplicationLauncherFactory(_starts, _registryEditor, _fileManager);
        }

        public void Dispose()
        {
            // Only current-user keys are removed here.
            _registryEditor.DeleteRegistryKey(ConciergeLinkKey, RegistryHive.CurrentUser);
            _registryEditor.DeleteRegistryKey(ConnectorKey, RegistryHive.CurrentUser);
        }

        [Fact]
        public void PerUserInstallIsFoundAndStartedWhenTheMachineKeyIsStale()
        {
            // The machine-wide entry points at an empty folder with no executable, so it is stale.
            Register(ConciergeLinkKey, RegistryHive.LocalMachine, "3.2.1", TestEnvironment.CreateTemporaryFolder());
            var folder = TestEnvironment.CreateTemporaryFolder();
            File.WriteAllText(Path.Combine(folder, "ConciergeLink.exe"), "");
            // Both the main executable and the Sync service executable exist, so the per-user
            // install looks complete.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Sync")).FullName, "CymeNia.CL.SyncService.exe"), "");
            Register(ConciergeLinkKey, RegistryHive.CurrentUser, "3.4.0", folder);
            var checker = new ConciergeLinkInstalledChecker(_fileManager, _registryEditor);

            // The per-user 3.4.0 install is expected to be found, and the check removes the stale
            // machine-wide key as a side effect.
            Assert.Equal(new Version(3, 4, 0), checker.TryGetInstalledVersion().Result);
            Assert.False(_registryEditor.CheckRegistryKeyExists(ConciergeLinkKey, RegistryHive.LocalMachine));
            Assert.True(_launchers.Create(SupportedApplication.ConciergeLink).LaunchApplication());
            // The start uses the per-user folder and does not ask for admin rights.
            Assert.Equal(new[] { Path.Combine(folder, "ConciergeLink.exe") + " as admin False" }, _starts.Calls);

            // Once the executable is gone, launch and version check both fail, the check removes
            // the per-user key as well, and no further start is recorded.
            File.Delete(Path.Combine(folder, "ConciergeLink.exe"));
            Assert.False(_launchers.Create(SupportedApplication.ConciergeLink).LaunchApplication());
            Assert.False(checker.TryGetInstalledVersion().IsSuccessful);
            Assert.False(_registryEditor.CheckRegistryKeyExists(ConciergeLinkKey, RegistryHive.CurrentUser));
            Assert.Single(_starts.Calls);
        }

        [Fact]
        public void ConnectorIsFoundOnlyMachineWideAndStartsItsManagerWithoutAdminRights()
        {
            var folder = TestEnvironment.CreateTemporaryFolder();
            File.WriteAllText(Path.Combine(folder, "CymeNia.BLC.exe"), "");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Manager")).FullName, "CymeNia.BLC.Manager.exe"), "");
            // On Windows the same file; elsewhere the backslash the launcher names stays in the file name.
            var managerPath = Path.Combine(folder, @"Manager\CymeNia.BLC.Manager.exe");
            File.WriteAllText(managerPath, "");
            Register(ConnectorKey, RegistryHive.CurrentUser, "5.0.1", folder);
            var checker = new ConnectorInstalledChecker(_fileManager, _registryEditor);

            // With only a current-user key the Connector is not found, and unlike ConciergeLink
            // that key is left in place.
            Assert.False(checker.TryGetInstalledVersion().IsSuccessful);
            Assert.True(_registryEditor.CheckRegistryKeyExists(ConnectorKey, RegistryHive.CurrentUser));

            Register(ConnectorKey, RegistryHive.LocalMachine, "5.0.1", folder);
            Assert.Equal(new Version(5, 0, 1), checker.TryGetInstalledVersion().Result);
            // Launching the Connector starts its manager, not CymeNia.BLC.exe, and without admin
            // rights.
            Assert.True(_launchers.Create(SupportedApplication.Connector).LaunchApplication());
            Assert.Equal(new[] { managerPath + " as non-admin" }, _starts.Calls);
        }

        [Fact]
        public void ConnectorUninstallStoresItsStopReasonAndRevertClearsIt()
        {
            // Clears stop info stored by earlier runs so that every TryGetStopInfo below starts
            // from nothing.
            _registryEditor.DeleteRegistryKey(@"SOFTWARE\CymeNia\Connector Monitoring Service", RegistryHive.LocalMachine);
            var storage = new ConnectorMonitoringStorage(_registryEditor, new EnvironmentInfoService(_registryEditor), new NewtonsoftJsonSerializer());
            var factory = new AppUninstallCommandFactory(storage);

            // Uninstalling KeyLink stores no stop reason for the Connector.
            factory.Create(SupportedApplication.KeyLink).Execute();
            Assert.False(storage.TryGetStopInfo(ApplicationService.Connector, out _));

            var connectorUninstall = factory.Create(SupportedApplication.Connector);
            connectorUninstall.Execute();
            Assert.True(storage.TryGetStopInfo(ApplicationService.Connector, out var stopInfo));
            Assert.Equal(ApplicationServiceStopReason.Uninstall, stopInfo.StopReason);
            // Only the Connector service gets a stop reason; the ConciergeLink sync service has
            // none.
            Assert.False(storage.TryGetStopInfo(ApplicationService.ConciergeLinkSyncService, out _));

            // Revert removes the stop reason that Execute stored.
            connectorUninstall.Revert();
            Assert.False(storage.TryGetStopInfo(ApplicationService.Connector, out _));
        }

        [Fact]
        public void FreeSpaceOfTheSystemDriveIsCheckedAgainstEachConfiguredLimit()
        {
            var folders = new TemporaryWindowsFolders(TestEnvironment.CreateTemporaryFolder());
            // Limits at the extremes keep the results from depending on the machine's real free
            // space: no drive has long.MaxValue or long.MaxValue - 1 bytes free, while the 1- and
            // 2-byte limits are expected to be met.
            var configuration = new FoundationConfiguration
            {
                ConnectorAvailableFreeSpaceLimitBytes = long.MaxValue,
                ConciergeLinkAvailableFreeSpaceLimitBytes = 1,
                DriversAvailableFreeSpaceLimitBytes = long.MaxValue - 1,
                WarningLowDiskSpaceLimitBytes = 2
            };
            IAppInstallationDiskSpaceManager manager = new AppInstallationDiskSpaceManager(new DiskSpaceManager(), folders, configuration);

            var results = new[]
            {
                manager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallApp(SupportedApplication.Connector),
                manager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallApp(SupportedApplication.ConciergeLink),
                manager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallDrivers(),
                manager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallAnyApp()
            };

            // Each result echoes the limit it was checked against; the any-app check uses
            // WarningLowDiskSpaceLimitBytes (2), the drivers check
            // DriversAvailableFreeSpaceLimitBytes.
            Assert.Equal(new[] { (long.MaxValue, true), (1L, false), (long.MaxValue - 1, true), (2L, false) },
                results.Select(result => (result.RequiredFreeSpace, result.IsFreeSpaceOnDriveBelowLimit)));
            // The system drive is taken from the root of SystemDirectory, which here sits under
            // the temporary folder, so every result names that folder's drive.
            Assert.All(results, result => Assert.Equal(new DriveInfo(Path.GetPathRoot(folders.SystemDirectory)).Name, result.DriveName));
        }

        [Fact]
        public void EachSupportedApplicationGetsItsEmbeddedIconAndOthersNone()
        {
            var provider = new ApplicationIconProvider(new UniversalInstallerResourcesManager(), new SupportedApplicationsById());

            // Ids 1 to 4 map to the four SupportedApplication values through
            // SupportedApplicationsById.
            foreach (var id in new[] { 1, 2, 3, 4 })
            {
                var icon = provider.GetIcon(new Application { Id = id });
                // Each icon must begin with the PNG signature bytes.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, icon.Take(4));
            }

            // Id 99 maps to no supported application, and the provider throws
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => provider.GetIcon(new Application { Id = 99 }));
        }

        /// <summary>
        /// Writes both values into the given hive under the given key.
        /// </summary>
        private void Register(string key, RegistryHive hive, string version, string path)
        {
            _registryEditor.SetRegistryValue(key, "Version", version, hive);
            _registryEditor.SetRegistryValue(key, "Path", path, hive);
        }

        /// <summary>
        /// Application ids 1 to 4 in the order of SupportedApplication, in place of the program's
        /// SupportedApplicationsManager, which reads them from its settings.
        /// </summary>
        private sealed class SupportedApplicationsById : ISupportedApplicationsManager
        {
            public IReadOnlyCollection<int> GetSupportedApplicationIds() => new[] { 1, 2, 3, 4 };

            public SupportedApplication? DetectApplicationSupported(Application application) =>
                GetSupportedApplicationIds().Contains(application.Id) ? (SupportedApplication)(application.Id - 1) : (SupportedApplication?)null;
        }
    }
}
