using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;
using CymeNia.Common.Configuration;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Common;
using CymeNia.Installation.Configuration;
using CymeNia.Installation.ThirdParty;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation;
using CymeNia.UniversalInstaller.UI;
using ServerStandIn;
using Unity;
using Xunit;

namespace CymeNia.Tests.Foundation
{
    /// <summary>
    /// The SQL Server Express instances of ConciergeLink, TimeTracker and KeyLink, installed through
    /// 018 from the stand-in server, with the program's composition root; only the process start,
    /// the MSI API and the network check's public sites are replaced.
    /// </summary>
    public sealed class PrerequisitesInstallationServiceTests : IDisposable
    {
        /// <summary>
        /// {0} is filled with the upper-case instance name by string.Format.
        /// </summary>
        private const string InstanceKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\MSSQLServer\CurrentVersion";

        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly RegistryEditor _registryEditor;
        private readonly SetupLauncher _launcher = new SetupLauncher();
        private readonly FoundationConfiguration _configuration = new FoundationConfiguration();
        private readonly IPrerequisitesInstallationService _service;

        public PrerequisitesInstallationServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            // Set before the container resolves anything, so services that read AppDataDirectory
            // see the temporary folder.
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            var msiProducts = new InstalledMsiProducts();
            var container = new CompositionRoot().Container;
            // Unity's RegisterInstance replaces the composition root's registration for the same
            // type, and these must all come before Resolve to take effect.
            container.RegisterInstance<ILauncher>(_launcher);
            container.RegisterInstance<IProductCodeInfoViewer>(msiProducts);
            container.RegisterInstance<IUpgradeCodeInfoViewer>(msiProducts);
            container.RegisterInstance<INetworkManagerSettings>(new LoopbackNetworkManagerSettings(_server.BaseUri));
            container.RegisterInstance<IUniversalInstallerFoundationConfiguration>(_configuration);
            // Resolved last so the service graph is built with the replacement instances.
            _service = container.Resolve<IPrerequisitesInstallationService>();

            Directory.CreateDirectory(Path.Combine(_server.DataFolder, "files"));
            File.WriteAllBytes(Path.Combine(_server.DataFolder, "files", "sqlexpress.exe"), new byte[] { 42 });
            // The 32-bit and 64-bit URL settings both point to the same file, so either can be
            // chosen.
            foreach (var suffix in new[] { "X86Url", "X64Url" })
            {
                ApplicationSettings.Set(typeof(ThirdPartyInstallerUrlsConfiguration), "SqlServerExpress2014" + suffix, new Uri(_server.BaseUri, "files/sqlexpress.exe").ToString());
            }
        }

        public void Dispose()
        {
            foreach (var instance in new[] { "CONCIERGELINKSQL", "TIMETRACKERSQL", "KEYLINKSQL" })
            {
                // Removes any instance keys a test wrote.
                _registryEditor.DeleteRegistryKey(string.Format(InstanceKey, instance));
            }

            _server.Dispose();
        }

        [Fact]
        public void EachSelectedApplicationNeedsItsOwnInstanceUnlessInstalled()
        {
            // Marks the TimeTracker instance as installed.
            _registryEditor.SetRegistryValue(string.Format(InstanceKey, "TIMETRACKERSQL"), "CurrentVersion", "12.0.2000.8");

            // The Connector needs no instance and TimeTracker's is installed, so nothing is needed
            // and the out list is empty.
            Assert.False(_service.CheckIfShouldInstallPrerequisites(Applications(SupportedApplication.Connector, SupportedApplication.TimeTracker), out var none));
            Assert.Empty(none);
            // KeyLink given twice yields one prerequisite, TimeTracker is skipped again, and the
            // result lists ConciergeLink before KeyLink although KeyLink was passed first.
            Assert.True(_service.CheckIfShouldInstallPrerequisites(
                Applications(SupportedApplication.KeyLink, SupportedApplication.TimeTracker, SupportedApplication.ConciergeLink, SupportedApplication.KeyLink), out var prerequisites));
            Assert.Equal(new[] { ThirdParties.ClSqlServerExpress2014, ThirdParties.KlSqlServerExpress2014 }, prerequisites);
        }

        [Fact]
        public async Task InstancesAreInstalledOneAfterAnotherInTheConfiguredUiMode()
        {
            // Processes other than SETUP.EXE exit with 0; setup exits with 1603 for the KeyLink
            // instance and otherwise writes the ConciergeLink key to simulate a finished install.
            _launcher.Run = (path, arguments) =>
            {
                if (Path.GetFileName(path) != "SETUP.EXE")
                {
                    return 0;
                }

                // The KeyLink instance fails to install.
                if (arguments.Contains("/INSTANCENAME=KeyLinkSQL"))
                {
                    return 1603;
                }

                _registryEditor.SetRegistryValue(string.Format(InstanceKey, "CONCIERGELINKSQL"), "CurrentVersion", "12.0.2000.8");
                return 0;
            };
            // A concurrent queue, because the progress reports can arrive on another thread.
            var reports = new System.Collections.Concurrent.ConcurrentQueue<ThirdPartiesInstallationProgress>();

            var result = await _service.InstallPrerequisitesAsync(new[] { ThirdParties.ClSqlServerExpress2014, ThirdParties.KlSqlServerExpress2014 },
                new ProgressRecorder<ThirdPartiesInstallationProgress>(reports.Enqueue), false);

            // ConciergeLink succeeds and KeyLink fails, so a failed instance still gets its own
            // result after a successful one.
            Assert.Equal(new[] { (ThirdParties.ClSqlServerExpress2014, ThirdPartiesInstallationStatus.Successful), (ThirdParties.KlSqlServerExpress2014, ThirdPartiesInstallationStatus.Failed) },
                result.PrerequisiteInstallationInfos.Select(info => (info.Prerequisite, info.InstallationStatus)));
            var setups = _launcher.Calls.Where(call => call.Contains("SETUP.EXE")).ToList();
            Assert.Equal(2, setups.Count);
            // Both setups ran in the default QuietSimple mode, since the call passed false.
            Assert.All(setups, setup => Assert.Contains("SETUP.EXE /qs ", setup));
            // Progress<T> hands the reports over asynchronously; each names the instances finished before.
            SpinWait.SpinUntil(() => reports.Any(report => report.CurrentlyInstallingThirdParty == ThirdParties.KlSqlServerExpress2014), 5000);
            Assert.All(reports.Where(report => report.CurrentlyInstallingThirdParty == ThirdParties.KlSqlServerExpress2014),
                report => Assert.Equal(new[] { ThirdParties.ClSqlServerExpress2014 }, report.InstalledThirdParties));
            // Without this, Assert.All above would also pass if no KeyLink report arrived at all.
            Assert.NotEmpty(reports.Where(report => report.CurrentlyInstallingThirdParty == ThirdParties.KlSqlServerExpress2014));

            // Cleared so the next check sees only the second call's starts.
            _launcher.Calls.Clear();
            // Passing true leaves out the /qs switch for the same KeyLink instance.
            await _service.InstallPrerequisitesAsync(new[] { ThirdParties.KlSqlServerExpress2014 }, new ProgressRecorder<ThirdPartiesInstallationProgress>(p => { }), true);
            Assert.DoesNotContain("/qs", _launcher.Calls.Single(call => call.Contains("SETUP.EXE")));
        }

        /// <summary>
        /// Wraps each application in a SelectedApplication so the check can be given a plain list.
        /// </summary>
        private static IReadOnlyCollection<IApplicationController> Applications(params SupportedApplication[] applications) =>
            applications.Select(application => new SelectedApplication(application)).ToList();

        /// <summary>
        /// An application chosen for installation, in place of 026's ApplicationController, which
        /// needs the product API.
        /// </summary>
        private sealed class SelectedApplication : IApplicationController
        {
            public SelectedApplication(SupportedApplication supportedApplication)
            {
                SupportedApplication = supportedApplication;
            }

            public SupportedApplication SupportedApplication { get; }
            /// <summary>
            /// Only SupportedApplication carries data; the other members return null or false.
            /// </summary>
            public byte[] Icon => null;
            public string Name => SupportedApplication.ToString();
            public string InstallationLogFileName => null;
            public OperationResult<IApplicationVersionController> GetAvailableVersion() => null;
            public OperationResult<IApplicationVersionController> GetInstalledVersion() => null;
            public bool LaunchApplication() => false;
            public Task<bool> UninstallAsync() => null;
        }
    }
}
