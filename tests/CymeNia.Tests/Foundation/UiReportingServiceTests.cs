/*
 * Sends a problem report and a crash report through the reporting service that the program's
 * composition root resolves. It then reads back the issues the test server recorded and checks
 * each one's summary and attached files. The constructor points settings, Windows folders and
 * event logs at per-test locations before resolving the service, so every dependency the container
 * builds sees them. xUnit builds a new instance for each test, so the issue list read back is
 * expected to hold only that test's report. Attached archives are decoded from base64 and opened
 * with Unzip to compare file contents.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.Configuration;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Reporting;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Unity;
using Xunit;

namespace CymeNia.Tests.Foundation
{
    /// <summary>
    /// Reports from the installer's UI, with the installer's and the applications' installation
    /// logs, through 021 to MantisBT on the stand-in.
    /// </summary>
    public class UiReportingServiceTests : IDisposable
    {
        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly TemporaryWindowsFolders _folders;
        private readonly IUiReportingService _service;
        private readonly string _issues;

        public UiReportingServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _folders = new TemporaryWindowsFolders(TestEnvironment.CreateTemporaryFolder());
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            _issues = TestEnvironment.UseMantisBT(_server);
            // The name set here is the one the first test expects for the installer's own log
            // archive, UniversalInstallerLogs.zip.
            ApplicationSettings.Set(typeof(ReportingService), "ApplicationLogsArchiveName", "UniversalInstallerLogs");

            // The reporting chain from the program's composition root; Windows' folders and event
            // logs are replaced.
            var container = new CompositionRoot().Container;
            // These are registered after the container is built but before Resolve, so the
            // resolved chain is built with these instances. Resolving first would bind the
            // program's own implementations.
            container.RegisterInstance<IEnvironmentInfoService>(_folders);
            container.RegisterInstance<IEventLogManager>(new ExportedEventLogs());
            _service = container.Resolve<IUiReportingService>();
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, so each test gets its own server and issue
            // file.
            _server.Dispose();
        }

        [Fact]
        public async Task ProblemReportCarriesInstallerAndInstallationLogs()
        {
            // The installer log goes into a Logs subfolder of the app-data folder set in the
            // constructor. The test expects the service to collect UniversalInstallerLogs.zip from
            // there.
            var appLogs = Directory.CreateDirectory(Path.Combine(new CommonConfigManager().AppDataDirectory, "Logs")).FullName;
            File.WriteAllText(Path.Combine(appLogs, "installer.log"), "installer started");
            File.WriteAllText(Path.Combine(_folders.ApplicationDataLocalDirectory, "ConciergeLinkInstall.log"), "ConciergeLink installed");
            // On Windows nested folders; elsewhere one folder whose name holds the backslashes.
            var sqlLogs = Directory.CreateDirectory(Path.Combine(_folders.ProgramFilesDirectory, @"Microsoft SQL Server\120\Setup Bootstrap\Log")).FullName;
            File.WriteAllText(Path.Combine(sqlLogs, "Summary_desk_20240131_142500.txt"), "Final result: Passed");
            // There are three installation folders, created out of name order. The assertions
            // below expect the two later-named ones in the archive and the earliest-named one left
            // out.
            foreach (var installation in new[] { "20240101_090000", "20240131_142500", "20231224_180000" })
            {
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(sqlLogs, installation)).FullName, "Detail.txt"), installation);
            }

            Assert.True(await _service.SendReportAsync("Anna Lee", "anna@example.com", "555-0100", "Harbour View", "Setup stops."));

            var issue = SentIssues().Single();
            Assert.Equal("[Report] [Harbour View]", (string)issue["summary"]);
            var files = issue["files"].ToDictionary(file => (string)file["name"], file => Convert.FromBase64String((string)file["content"]));
            // The expected names are compared in sequence, so this fixes both which files are
            // attached and their order. ToDictionary throws on a repeated name, so a duplicate
            // attachment also fails the test.
            Assert.Equal(new[] { "ApplicationEventLog.evtx.zip", "UniversalInstallerLogs.zip", "AdditionalInfo.txt", "ConciergeLinkInstall.log.zip", "SqlServerInstallationLogs.zip" }, files.Keys);
            Assert.Equal(new[] { "installer started" }, Unzip(files["UniversalInstallerLogs.zip"]));
            Assert.Equal(new[] { "ConciergeLink installed" }, Unzip(files["ConciergeLinkInstall.log.zip"]));
            var sqlEntries = Unzip(files["SqlServerInstallationLogs.zip"]);
            Assert.Contains("Final result: Passed", sqlEntries);
            Assert.Contains("20240131_142500", sqlEntries);
            Assert.Contains("20240101_090000", sqlEntries);
            Assert.DoesNotContain("20231224_180000", sqlEntries);
        }

        [Fact]
        public async Task CrashReportIsSentWithoutTheSqlLogsItCannotFind()
        {
            Assert.True(await _service.SendCrashReportAsync("Anna Lee", "anna@example.com", "555-0100", "Harbour View", "It closed."));

            var issue = SentIssues().Single();
            Assert.Equal("[Crash] [Harbour View]", (string)issue["summary"]);
            // Nothing is written to any log folder in this test, so only the event log archive and
            // the text info are expected. The missing logs must not stop the report.
            Assert.Equal(new[] { "ApplicationEventLog.evtx.zip", "AdditionalInfo.txt" }, issue["files"].Select(file => (string)file["name"]));
        }

        /// <summary>
        /// The issue file holds a JSON array with every issue the test server received.
        /// </summary>
        private JArray SentIssues() => JArray.Parse(File.ReadAllText(_issues));

        /// <summary>
        /// The contents of the files of the archive.
        /// </summary>
        private static string[] Unzip(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                // Entries with empty names are folder entries and carry no content. The package
                // content-types part is not a log, so it is skipped too. Entry order is kept, so
                // single-element comparisons stay exact.
                return archive.Entries.Where(entry => entry.Name.Length > 0 && entry.Name != "[Content_Types].xml")
                    .Select(entry => new StreamReader(entry.Open()).ReadToEnd()).ToArray();
            }
        }
    }
}
