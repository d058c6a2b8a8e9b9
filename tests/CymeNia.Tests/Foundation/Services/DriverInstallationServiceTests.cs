/*
 * Runs the driver installation service on two third-party drivers. Their setups are downloaded
 * from the local test server and run through a fake launcher. ServeSetups serves a single setup
 * file for the first driver and a zip holding two setups for the second, then points both
 * installer URL settings of each driver at them. Record turns each progress report into one line
 * of _reports. OnCompletedAsync adds a completion line after a delay, so the order of the lines
 * shows whether the service awaits the callback before moving on. Settings changed through
 * ApplicationSettings outlive the test, so they are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common.Archiving;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Installation.Configuration;
using CymeNia.Installation.ThirdParty;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
using CymeNia.UniversalInstaller.Foundation.UniversalInstallerSettings;
using Xunit;

namespace CymeNia.Tests.Foundation.Services
{
    public sealed class DriverInstallationServiceTests : IDisposable
    {
        /// <summary>
        /// The launcher fails exactly this file name. The zip also holds a 32-bit copy under
        /// another name.
        /// </summary>
        private const string MotorolaSetup = "Motorola_CoreScanner_Driver_(64bit)_v2.05.0004.exe";
        /// <summary>
        /// The drivers are handled in this order, as the report lines show.
        /// </summary>
        private static readonly ThirdParties[] TwoDrivers = { ThirdParties.EpsonReceiptPrinter, ThirdParties.MotorolaCoreScanner };

        private readonly FoundationServices _services = new FoundationServices();
        private readonly List<string> _reports = new List<string>();

        public void Dispose() => _services.Dispose();

        [Fact]
        public async Task InstallsDriversInOrderWithProgressAndResults()
        {
            ServeSetups();
            // Only the first driver's setup succeeds. It writes the registry value after which
            // CheckIfDriverInstalled returns true. The scanner's 64-bit setup gets exit code 1603.
            _services.Launcher.Run = (path, arguments) =>
            {
                if (Path.GetFileName(path) == MotorolaSetup)
                {
                    return 1603;
                }

                _services.RegistryEditor.SetRegistryValue(FoundationServices.EpsonKey, "DisplayVersion", "5.7");
                return 0;
            };
            Assert.Contains(ThirdParties.MotorolaCoreScanner, _services.Drivers.SupportedDrivers);
            Assert.False(_services.Drivers.CheckIfDriverInstalled(ThirdParties.EpsonReceiptPrinter));

            var result = await _services.Drivers.InstallDriversAsync(TwoDrivers,
                new ProgressRecorder<DriversInstallationProgress>(p => Record(p.CurrentlyInstallingDriver, p.CurrentlyInstallationDriverProgress.State, p.InstalledDrivers, p.FailedToInstallDrivers)),
                OnCompletedAsync);

            Assert.Equal(new[] { ThirdParties.EpsonReceiptPrinter }, result.InstalledDrivers);
            Assert.Equal(new[] { ThirdParties.MotorolaCoreScanner }, result.FailedToInstallDrivers);
            // Each count is finished/failed at the time of the report. The failed count is still 0
            // in the scanner's own Failed report, and each "completed" line comes before the next
            // driver's first report because the callback is awaited.
            Assert.Equal(new[]
            {
                "EpsonReceiptPrinter Preparing 0/0", "EpsonReceiptPrinter Downloading 0/0", "EpsonReceiptPrinter Installing 0/0", "EpsonReceiptPrinter Completed 0/0",
                "completed True",
                "MotorolaCoreScanner Preparing 1/0", "MotorolaCoreScanner Downloading 1/0", "MotorolaCoreScanner Installing 1/0", "MotorolaCoreScanner Failed 1/0",
                "completed False"
            }, _reports);
            Assert.True(_services.Drivers.CheckIfDriverInstalled(ThirdParties.EpsonReceiptPrinter));
            Assert.False(_services.Drivers.CheckIfDriverInstalled(ThirdParties.MotorolaCoreScanner));
        }

        [Fact]
        public async Task WithoutTheDriversFreeSpaceNoDriverIsTried()
        {
            ServeSetups();
            // With long.MaxValue as the free-space limit, the requirement can't be met, so the
            // service gives up before any download.
            ApplicationSettings.Set(typeof(UniversalInstallerFoundationConfiguration), "DriversAvailableFreeSpaceLimitBytes", long.MaxValue);
            try
            {
                var result = await _services.Drivers.InstallDriversAsync(TwoDrivers, new ProgressRecorder<DriversInstallationProgress>(p => _reports.Add("progress")), OnCompletedAsync);

                Assert.Empty(result.InstalledDrivers);
                Assert.Equal(TwoDrivers, result.FailedToInstallDrivers);
                // There are no progress reports and no "completed" lines either; OnCompletedAsync
                // would also have written into _reports.
                Assert.Empty(_reports);
                Assert.Empty(_services.Launcher.Calls);
            }
            finally
            {
                // This puts back the value that other tests in the process run with.
                ApplicationSettings.Set(typeof(UniversalInstallerFoundationConfiguration), "DriversAvailableFreeSpaceLimitBytes", 524288000L);
            }
        }

        [Fact]
        public async Task UninstallsDriversInOrderWithProgressAndResults()
        {
            var programFiles = TestEnvironment.CreateTemporaryFolder();
            var previousProgramFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            // The uninstallers are looked for under ProgramW6432, so it points at a temporary
            // folder and is restored in finally.
            Environment.SetEnvironmentVariable("ProgramW6432", programFiles);
            try
            {
                // The vendors' uninstallers where their setups leave them.
                foreach (var uninstaller in new[] { @"EPSON\EPSON Advanced Printer Driver 5\TM-T20\setup.exe", @"InstallShield Installation Information\{A1C39396-3FEA-4C9B-B48E-E874420EF9CB}\setup.exe" })
                {
                    // The backslash paths are converted for the running OS before the folders are
                    // created.
                    Directory.CreateDirectory(Path.Combine(programFiles, Path.GetDirectoryName(uninstaller.Replace('\\', Path.DirectorySeparatorChar))));
                    // The files are empty because only their existence matters; the fake launcher
                    // never runs them.
                    File.WriteAllText(Path.Combine(programFiles, uninstaller), string.Empty);
                }

                _services.RegistryEditor.SetRegistryValue(FoundationServices.EpsonKey, "DisplayVersion", "5.7");
                _services.RegistryEditor.SetRegistryValue(FoundationServices.MotorolaKey, "Version", "2.5");
                _services.Launcher.Run = (path, arguments) =>
                {
                    // Each launch removes its own driver's key, chosen by whether the uninstaller
                    // path contains the first driver's folder name.
                    _services.RegistryEditor.DeleteRegistryKey(path.Contains("EPSON") ? FoundationServices.EpsonKey : FoundationServices.MotorolaKey);
                    return 0;
                };

                var result = await _services.Drivers.UninstallDriversAsync(TwoDrivers,
                    new ProgressRecorder<DriversUninstallationProgress>(p => Record(p.CurrentlyUninstallingDriver, p.CurrentlyUninstallationDriverProgress.State, p.UninstalledDrivers, p.FailedToUninstallDrivers)),
                    OnCompletedAsync);

                Assert.Equal(TwoDrivers, result.UninstalledDrivers);
                Assert.Empty(result.FailedToUninstallDrivers);
                Assert.Equal(new[]
                {
                    "EpsonReceiptPrinter Preparing 0/0", "EpsonReceiptPrinter Uninstalling 0/0", "EpsonReceiptPrinter Completed 0/0", "completed True",
                    "MotorolaCoreScanner Preparing 1/0", "MotorolaCoreScanner Uninstalling 1/0", "MotorolaCoreScanner Completed 1/0", "completed True"
                }, _reports);
                // One uninstaller launch per driver.
                Assert.Equal(2, _services.Launcher.Calls.Count);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramW6432", previousProgramFiles);
            }
        }

        private void Record(ThirdParties driver, object state, IReadOnlyCollection<ThirdParties> finished, IReadOnlyCollection<ThirdParties> failed)
        {
            // For example, "MotorolaCoreScanner Failed 1/0" means one driver had finished and none
            // had failed when the report was sent.
            _reports.Add($"{driver} {state} {finished.Count}/{failed.Count}");
        }

        /// <summary>
        /// Takes a while, so a report of the next driver before it would show the callback was not
        /// awaited.
        /// </summary>
        private async Task OnCompletedAsync(bool isSuccessful)
        {
            // A report from the next driver appearing before this line would mean the service did
            // not await the callback.
            await Task.Delay(50);
            _reports.Add("completed " + isSuccessful);
        }

        private void ServeSetups()
        {
            _services.ServeFile("epson.exe", Encoding.ASCII.GetBytes("Epson setup"));
            var folder = TestEnvironment.CreateTemporaryFolder();
            File.WriteAllText(Path.Combine(folder, MotorolaSetup), "Motorola setup");
            File.WriteAllText(Path.Combine(folder, MotorolaSetup.Replace("64bit", "32bit")), "Motorola setup");
            // .Result blocks until the archive task finishes. The zip bytes are served as the
            // scanner's download.
            _services.ServeFile("motorola.zip", new ZipArchiver(new FileManager()).GenerateZipArchiveFromDirectory(folder).Result);
            // Both the X86 and X64 URL settings point at the same file, so the test works
            // whichever one the service reads on this machine.
            foreach (var (setting, file) in new[] { ("EpsonReceiptPrinterDriver", "epson.exe"), ("MotorolaCoreScannerDriver", "motorola.zip") })
            {
                foreach (var suffix in new[] { "X86Url", "X64Url" })
                {
                    ApplicationSettings.Set(typeof(ThirdPartyInstallerUrlsConfiguration), setting + suffix, new Uri(_services.Server.BaseUri, "files/" + file).ToString());
                }
            }
        }
    }
}
