/*
 * Drives ThirdPartyInstallationService through the real installer and uninstaller factories, with
 * only the process launcher and the MSI product list replaced. Setup files come from a test HTTP
 * server that serves them from its data folder. Tests arrange registry values, MSI versions,
 * served files and a Run callback on the launcher that acts as the setup program, usually by
 * writing or deleting the registry mark the installed check reads. They then check progress states
 * in report order, the launcher's recorded command lines, and whether downloaded or extracted
 * files were removed. Dispose deletes all four registry keys the tests write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CymeNia.Common.Archiving;
using CymeNia.Common.Configuration;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Installation.Configuration;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter;
using CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation;
using CymeNia.Tests.Support;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Installation
{
    public sealed class ThirdPartyInstallationServiceTests : IDisposable
    {
        /// <summary>
        /// These are the registry locations the installed checks read. Tests write them to mark a
        /// product as installed, and Dispose removes them.
        /// </summary>
        private const string EpsonKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EPSON Advanced Printer Driver 5 For TM-T20";
        private const string MotorolaKey = @"SOFTWARE\Motorola\Motorola Scanners\CoreScanner";
        private const string Way2CallKey = @"SOFTWARE\Way2Call\MdPackage";
        private const string ConciergeLinkSqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\CONCIERGELINKSQL\MSSQLServer\CurrentVersion";

        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly RegistryEditor _registryEditor;
        private readonly SetupLauncher _launcher = new SetupLauncher();
        /// <summary>
        /// One object serves both MSI lookups the checker factory takes. A version put in
        /// VersionsByNameOrUpgradeCode is therefore seen by whichever lookup a check uses.
        /// </summary>
        private readonly InstalledMsiProducts _msiProducts = new InstalledMsiProducts();
        private readonly ThirdPartyInstallationService _service;

        public ThirdPartyInstallationServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());

            // Joined as the program joins them; only the process start and the MSI API are replaced.
            var fileManager = new FileManager();
            var fileDownloadManager = TestEnvironment.CreateFileDownloadManager(_server);
            var urls = new ThirdPartyInstallerUrlsConfiguration();
            var checkerFactory = new ThirdPartyInstalledCheckerFactory(_msiProducts, _msiProducts, _registryEditor);
            // A single terminator instance is passed to both the installer factory and the
            // uninstaller factory.
            var dymoTerminator = new ApplicationsDependingDymoTerminator();
            var installerFactory = new InstallerFactory(urls,
                new ObsoleteAmbirDriverUninstaller(_launcher, _registryEditor),
                dymoTerminator,
                new NetFramework35Installer(fileDownloadManager, _launcher, _registryEditor),
                new VisualCppRedistributableInstaller(fileDownloadManager, _launcher, _registryEditor),
                fileDownloadManager, checkerFactory, _launcher, fileManager);
            var uninstallerFactory = new UninstallerFactory(_launcher, fileManager, checkerFactory, _msiProducts, _registryEditor,
                fileDownloadManager, urls, dymoTerminator);
            _service = new ThirdPartyInstallationService(installerFactory, uninstallerFactory);
        }

        public void Dispose()
        {
            // The keys are deleted even when a test failed midway, so a test that expects nothing
            // installed does not inherit another test's marks.
            foreach (var key in new[] { EpsonKey, MotorolaKey, Way2CallKey, ConciergeLinkSqlKey })
            {
                _registryEditor.DeleteRegistryKey(key);
            }

            _server.Dispose();
        }

        [Fact]
        public void ChecksEachKindOfInstalledMark()
        {
            var windowsFolder = TestEnvironment.CreateTemporaryFolder();
            // WINDIR is redirected so the signature pad check looks for SigPlus under a temporary
            // folder. The finally restores it even when an assertion throws, because environment
            // variables are process-wide.
            var previousWindowsFolder = Environment.GetEnvironmentVariable("WINDIR");
            Environment.SetEnvironmentVariable("WINDIR", windowsFolder);
            try
            {
                var thirdParties = new[]
                {
                    ThirdParties.EpsonReceiptPrinter, ThirdParties.MotorolaCoreScanner, ThirdParties.SignaturePad,
                    ThirdParties.AmbirDs687ixIdCardScanner, ThirdParties.DigitalPersonaFingerprint, ThirdParties.ClSqlServerExpress2014
                };
                // Nothing is arranged yet, so every listed product must report not installed.
                Assert.All(thirdParties, thirdParty => Assert.False(_service.CheckIfThirdPartyInstalled(thirdParty)));

                // Registry value with a minimum version, registry key, file version, MSI product name and upgrade code.
                _registryEditor.SetRegistryValue(EpsonKey, "DisplayVersion", "5.6");
                _registryEditor.SetRegistryValue(ConciergeLinkSqlKey, "CurrentVersion", "11.0.2100.60");
                _msiProducts.VersionsByNameOrUpgradeCode["Ambir ImageScan Pro 687ix"] = "1.15.603";
                _msiProducts.VersionsByNameOrUpgradeCode["3D9DEB05-3CC9-4431-B9B7-F24CB4606D00"] = "1.4.0.834";
                // Each value is just below what the check accepts: a lower display version, an
                // older major SQL version, and MSI versions one less in the last part than those
                // set below. The later values pass, so these checks compare against a minimum
                // version rather than test for presence.
                Assert.False(_service.CheckIfThirdPartyInstalled(ThirdParties.EpsonReceiptPrinter));
                Assert.False(_service.CheckIfThirdPartyInstalled(ThirdParties.ClSqlServerExpress2014));
                Assert.False(_service.CheckIfThirdPartyInstalled(ThirdParties.AmbirDs687ixIdCardScanner));
                Assert.False(_service.CheckIfThirdPartyInstalled(ThirdParties.DigitalPersonaFingerprint));

                _registryEditor.SetRegistryValue(EpsonKey, "DisplayVersion", "5.7");
                _registryEditor.SetRegistryValue(ConciergeLinkSqlKey, "CurrentVersion", "12.0.2000.8");
                // For the scanner, the key's existence alone is the mark.
                _registryEditor.CreateRegistryKey(MotorolaKey, RegistryHive.LocalMachine, true);
                Directory.CreateDirectory(Path.Combine(windowsFolder, "SigPlus"));
                // Copying an existing assembly gives SigPlus.ocx real file content for the file
                // version check to read.
                File.Copy(typeof(RegistryEditor).Assembly.Location, Path.Combine(windowsFolder, "SigPlus", "SigPlus.ocx"));
                _msiProducts.VersionsByNameOrUpgradeCode["Ambir ImageScan Pro 687ix"] = "1.15.604";
                _msiProducts.VersionsByNameOrUpgradeCode["3D9DEB05-3CC9-4431-B9B7-F24CB4606D00"] = "1.4.0.835";
                Assert.All(thirdParties, thirdParty => Assert.True(_service.CheckIfThirdPartyInstalled(thirdParty)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WINDIR", previousWindowsFolder);
            }
        }

        [Fact]
        public void InstallsDriverDownloadedFromServerAndSkipsItOnceInstalled()
        {
            var setup = ServeFile("epson.exe", Encoding.ASCII.GetBytes("Epson setup"));
            PointUrlsAt("EpsonReceiptPrinterDriver", "epson.exe");
            string setupPath = null;
            // The callback acts as the setup: it checks that the downloaded bytes arrived at path
            // and writes the version the check accepts. That mark is what lets the second call
            // below skip the install.
            _launcher.Run = (path, arguments) =>
            {
                setupPath = path;
                Assert.Equal(setup, File.ReadAllBytes(path));
                _registryEditor.SetRegistryValue(EpsonKey, "DisplayVersion", "5.7");
                return 0;
            };

            var states = new List<InstallationState>();
            var result = _service.InstallThirdPartyAsync(ThirdParties.EpsonReceiptPrinter, new ProgressRecorder<InstallationProgress>(p => states.Add(p.State))).Result;

            Assert.True(result.IsSuccessful);
            Assert.Equal("Preparing Downloading Installing Completed", string.Join(" ", states));
            // The setup is launched exactly once, with /rN after its downloaded path.
            Assert.Equal(new[] { setupPath + " /rN" }, _launcher.Calls);
            Assert.EndsWith(".exe", setupPath);
            // The downloaded setup is deleted after it has run.
            Assert.False(File.Exists(setupPath));

            // On the second call the mark written by the callback makes the service skip download
            // and setup. Only Preparing and Completed are reported, and no launcher call is added.
            states.Clear();
            Assert.True(_service.InstallThirdPartyAsync(ThirdParties.EpsonReceiptPrinter, new ProgressRecorder<InstallationProgress>(p => states.Add(p.State))).Result.IsSuccessful);
            Assert.Equal("Preparing Completed", string.Join(" ", states));
            Assert.Single(_launcher.Calls);
        }

        [Fact]
        public void FailedDownloadOrFailingSetupGivesFailure()
        {
            // Nothing is served under this name, so the download fails. The test expects that to
            // be reported as NoInternetConnection, with no setup started.
            PointUrlsAt("EpsonReceiptPrinterDriver", "missing.exe");
            var states = new List<InstallationState>();
            var result = _service.InstallThirdPartyAsync(ThirdParties.EpsonReceiptPrinter, new ProgressRecorder<InstallationProgress>(p => states.Add(p.State))).Result;

            Assert.Equal(InstallationStatus.NoInternetConnection, result.Status);
            Assert.Equal("Preparing Failed", string.Join(" ", states));
            Assert.Empty(_launcher.Calls);

            // This time the file is served, but the setup exits with 1603 and writes no mark, so
            // the result must be Failed.
            ServeFile("epson.exe", new byte[] { 1, 2, 3 });
            PointUrlsAt("EpsonReceiptPrinterDriver", "epson.exe");
            _launcher.Run = (path, arguments) => 1603;
            states.Clear();
            result = _service.InstallThirdPartyAsync(ThirdParties.EpsonReceiptPrinter, new ProgressRecorder<InstallationProgress>(p => states.Add(p.State))).Result;

            Assert.False(result.IsSuccessful);
            Assert.Equal(InstallationStatus.Failed, result.Status);
            // Only the final state is fixed here; the states before it are not asserted.
            Assert.Equal(InstallationState.Failed, states.Last());
        }

        [Fact]
        public void InstallsSqlServerExpressInstanceInTheUiModeAsked()
        {
            // A single byte is enough because the launcher never executes the file.
            ServeFile("sqlexpress.exe", new byte[] { 42 });
            PointUrlsAt("SqlServerExpress2014", "sqlexpress.exe");
            // Only the second launch, of the extracted SETUP.EXE, writes the version the check
            // accepts. The first launch, of the downloaded package, just returns 0.
            _launcher.Run = (path, arguments) =>
            {
                if (Path.GetFileName(path) == "SETUP.EXE")
                {
                    _registryEditor.SetRegistryValue(ConciergeLinkSqlKey, "CurrentVersion", "12.0.2000.8");
                }

                return 0;
            };

            // The form PrerequisitesInstallationService (026) calls.
            var result = _service.InstallThirdPartyAsync(ThirdParties.ClSqlServerExpress2014, new ProgressRecorder<InstallationProgress>(p => { }), true, InstallationUiMode.QuietSimple).Result;

            Assert.True(result.IsSuccessful);
            Assert.Equal(2, _launcher.Calls.Count);
            // The first call extracts the package with /q into a quoted /x folder. The second runs
            // SETUP.EXE from there with /qs for the QuietSimple mode passed in, plus the instance
            // name.
            Assert.Matches(@"\.exe /q /x:"".+""$", _launcher.Calls[0]);
            Assert.Matches(@"SETUP\.EXE /qs /hideconsole .*/INSTANCENAME=ConciergeLinkSQL ", _launcher.Calls[1]);
            Assert.True(_service.CheckIfThirdPartyInstalled(ThirdParties.ClSqlServerExpress2014));
        }

        [Fact]
        public void UninstallsWithDownloadedUninstallerThenAnswersAlreadyUninstalled()
        {
            // The served archive holds x86 and x64 folders, each with its own Install.exe. The
            // assertion below expects the x64 one to run.
            ServeWay2CallArchive();
            // This value marks the dialer as installed, so the uninstall has work to do.
            _registryEditor.SetRegistryValue(Way2CallKey, "Version", "4.0");
            string uninstallerPath = null;
            _launcher.Run = (path, arguments) =>
            {
                uninstallerPath = path;
                Assert.Equal("Way2Call setup", File.ReadAllText(path));
                // Deleting the key is what makes the service, and the second call, see the dialer
                // as gone.
                _registryEditor.DeleteRegistryKey(Way2CallKey);
                return 0;
            };

            var states = new List<UninstallationState>();
            Assert.True(_service.UninstallThirdPartyAsync(ThirdParties.Way2CallDialer, new ProgressRecorder<UninstallationProgress>(p => states.Add(p.State))).Result);

            Assert.Equal("Preparing Uninstalling Completed", string.Join(" ", states));
            Assert.Equal(Path.Combine("x64", "Install.exe"), Path.Combine(Path.GetFileName(Path.GetDirectoryName(uninstallerPath)), Path.GetFileName(uninstallerPath)));
            Assert.False(File.Exists(uninstallerPath)); // post-action removed the extracted archive

            states.Clear();
            // The dialer is already uninstalled, so the service answers true without downloading
            // or launching anything.
            Assert.True(_service.UninstallThirdPartyAsync(ThirdParties.Way2CallDialer, new ProgressRecorder<UninstallationProgress>(p => states.Add(p.State))).Result);
            Assert.Equal("Preparing Completed", string.Join(" ", states));
            Assert.Single(_launcher.Calls);
        }

        [Fact]
        public void UninstallFailsOnUnknownExitCodeOrFailedPreAction()
        {
            _registryEditor.SetRegistryValue(Way2CallKey, "Version", "4.0");
            // The URL names an archive that is not served yet. The download done before
            // uninstalling fails, and no uninstaller runs.
            PointUrlsAt("Way2CallDialerDriver", "way2call.zip");
            var states = new List<UninstallationState>();

            Assert.False(_service.UninstallThirdPartyAsync(ThirdParties.Way2CallDialer, new ProgressRecorder<UninstallationProgress>(p => states.Add(p.State))).Result);
            Assert.Equal(UninstallationState.Failed, states.Last());
            Assert.Empty(_launcher.Calls);

            // The archive is served now, but the uninstaller exits with 3010, which this uninstall
            // treats as a failure.
            ServeWay2CallArchive();
            string uninstallerPath = null;
            _launcher.Run = (path, arguments) =>
            {
                uninstallerPath = path;
                return 3010;
            };
            states.Clear();

            Assert.False(_service.UninstallThirdPartyAsync(ThirdParties.Way2CallDialer, new ProgressRecorder<UninstallationProgress>(p => states.Add(p.State))).Result);
            Assert.Equal(UninstallationState.Failed, states.Last());
            Assert.False(File.Exists(uninstallerPath)); // post-actions run after a failure too
        }

        [Fact]
        public void UninstallsMotorolaScannerWithResponseFileForItsProductCode()
        {
            var programFiles = TestEnvironment.CreateTemporaryFolder();
            // ProgramW6432 is redirected so the uninstaller is looked up under a temporary Program
            // Files folder; the finally restores it.
            var previousProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            Environment.SetEnvironmentVariable("ProgramW6432", programFiles);
            try
            {
                // The uninstaller sits in the InstallShield information folder named after the
                // scanner's product code. An empty file suffices because the launcher never runs
                // it.
                var uninstaller = Path.Combine(programFiles, @"InstallShield Installation Information\{A1C39396-3FEA-4C9B-B48E-E874420EF9CB}\setup.exe");
                Directory.CreateDirectory(Path.Combine(programFiles, "InstallShield Installation Information", "{A1C39396-3FEA-4C9B-B48E-E874420EF9CB}"));
                File.WriteAllText(uninstaller, string.Empty);
                _registryEditor.CreateRegistryKey(MotorolaKey, RegistryHive.LocalMachine, true);
                string responseFile = null;
                _launcher.Run = (path, arguments) =>
                {
                    Assert.Equal(uninstaller, path);
                    // The response file path follows -f1 with no space. The callback reads that
                    // file and checks that the [PRODUCT_CODE] placeholder was replaced by the
                    // product code.
                    Assert.StartsWith("-s -f1", arguments);
                    responseFile = arguments.Substring("-s -f1".Length);
                    var response = File.ReadAllText(responseFile);
                    Assert.Contains("[{A1C39396-3FEA-4C9B-B48E-E874420EF9CB}-DlgOrder]", response);
                    Assert.DoesNotContain("[PRODUCT_CODE]", response);
                    _registryEditor.DeleteRegistryKey(MotorolaKey);
                    return 0;
                };

                Assert.True(_service.UninstallThirdPartyAsync(ThirdParties.MotorolaCoreScanner, new ProgressRecorder<UninstallationProgress>(p => { })).Result);
                Assert.Single(_launcher.Calls);
                // The written response file is removed after the uninstall.
                Assert.False(File.Exists(responseFile));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramW6432", previousProgramFiles);
            }
        }

        /// <summary>
        /// Files written to the files subfolder of the server's data folder are downloaded from
        /// files/ under BaseUri, the URL PointUrlsAt builds. The content is returned so callers can
        /// compare it with what the setup receives.
        /// </summary>
        private byte[] ServeFile(string name, byte[] content)
        {
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, "files"));
            File.WriteAllBytes(Path.Combine(_server.DataFolder, "files", name), content);
            return content;
        }

        private void ServeWay2CallArchive()
        {
            var folder = TestEnvironment.CreateTemporaryFolder();
            foreach (var platform in new[] { "x86", "x64" })
            {
                Directory.CreateDirectory(Path.Combine(folder, platform));
                File.WriteAllText(Path.Combine(folder, platform, "Install.exe"), "Way2Call setup");
            }

            // The archive is built from the folder holding both platform subfolders.
            ServeFile("way2call.zip", new ZipArchiver(new FileManager()).GenerateZipArchiveFromDirectory(folder).Result);
            PointUrlsAt("Way2CallDialerDriver", "way2call.zip");
        }

        private void PointUrlsAt(string settingPrefix, string fileName)
        {
            var url = new Uri(_server.BaseUri, "files/" + fileName).ToString();
            // The dialer has a single URL setting, while the other products have X86Url and X64Url
            // settings. For example, the prefix SqlServerExpress2014 sets
            // SqlServerExpress2014X86Url and SqlServerExpress2014X64Url, both pointing at the same
            // file.
            foreach (var suffix in settingPrefix == "Way2CallDialerDriver" ? new[] { "Url" } : new[] { "X86Url", "X64Url" })
            {
                ApplicationSettings.Set(typeof(ThirdPartyInstallerUrlsConfiguration), settingPrefix + suffix, url);
            }
        }
    }

    /// <summary>
    /// Records each report on the reporting thread, so the order is the order of the reports.
    /// </summary>
    internal sealed class ProgressRecorder<T> : IProgress<T>
    {
        /// <summary>
        /// The action each report is passed to.
        /// </summary>
        private readonly Action<T> _report;

        public ProgressRecorder(Action<T> report)
        {
            _report = report;
        }

        /// <summary>
        /// The action is called inline, unlike Progress&lt;T&gt;, which posts to a captured context
        /// and can deliver states late or out of order.
        /// </summary>
        public void Report(T value) => _report(value);
    }
}
