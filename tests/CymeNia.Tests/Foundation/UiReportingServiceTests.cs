using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Archiving;
using CymeNia.Common.Configuration;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.MantisBT;
using CymeNia.MantisBT.Configuration;
using CymeNia.MantisBT.DataContracts.Factories;
using CymeNia.Reporting;
using CymeNia.Reporting.Attachments;
using CymeNia.Reporting.Configuration;
using CymeNia.Reporting.DeviceInfoProviders;
using CymeNia.Reporting.ReportingInfoAppenders;
using CymeNia.Sentry;
using CymeNia.Sentry.Configuration;
using CymeNia.SharedCredentials;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.Reporting;
using Newtonsoft.Json.Linq;
using ServerStandIn;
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

        public UiReportingServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _folders = new TemporaryWindowsFolders(TestEnvironment.CreateTemporaryFolder());
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, "MantisBT"));
            File.WriteAllText(Path.Combine(_server.DataFolder, "MantisBT", "Projects.json"), @"[{""id"": 7, ""name"": ""Universal Installer""}]");
            ApplicationSettings.Set(typeof(MantisBTClient), "ApiServiceUrl", new Uri(_server.BaseUri, "api/rest/").ToString());
            ApplicationSettings.Set(typeof(MantisBTClient), "ProjectId", 7);
            ApplicationSettings.Set(typeof(ReportingService), "ApplicationLogsArchiveName", "UniversalInstallerLogs");

            var registryEditor = new RegistryEditor();
            var jsonSerializer = new NewtonsoftJsonSerializer();
            var storage = new CymeNiaSharedCredentialsStorage(registryEditor, jsonSerializer);
            var fileManager = new FileManager();
            var attachmentFactory = new ReportAttachmentFactory(new ZipArchiver(fileManager), fileManager);
            var mantisConfiguration = new MantisBTConfiguration();
            var reportingService = new ReportingService(new MantisBTClient(mantisConfiguration, jsonSerializer, new IssueDataContractFactory(mantisConfiguration)),
                new SentryClient(new SentryClientConfiguration(), _folders), new RegistryDeviceInfoProvider(storage), new RegistryUserInfoProvider(storage));
            var attachmentsService = new ReportAttachmentsService(_folders, fileManager,
                new CompositeReportingInfoAppender(new IReportingInfoAppender[] { new DefaultReportingInfoAppender(storage) }),
                new ExportedEventLogs(), new ReportingConfiguration(), new RegistryDeviceInfoProvider(storage), new CommonConfigManager(), attachmentFactory);
            _service = new UiReportingService(reportingService, new ReportBuilderFactory(), attachmentsService, attachmentFactory, _folders, fileManager);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public async Task ProblemReportCarriesInstallerAndInstallationLogs()
        {
            var appLogs = Directory.CreateDirectory(Path.Combine(new CommonConfigManager().AppDataDirectory, "Logs")).FullName;
            File.WriteAllText(Path.Combine(appLogs, "installer.log"), "installer started");
            File.WriteAllText(Path.Combine(_folders.ApplicationDataLocalDirectory, "ConciergeLinkInstall.log"), "ConciergeLink installed");
            // On Windows nested folders; elsewhere one folder whose name holds the backslashes.
            var sqlLogs = Directory.CreateDirectory(Path.Combine(_folders.ProgramFilesDirectory, @"Microsoft SQL Server\120\Setup Bootstrap\Log")).FullName;
            File.WriteAllText(Path.Combine(sqlLogs, "Summary_desk_20240131_142500.txt"), "Final result: Passed");
            foreach (var installation in new[] { "20240101_090000", "20240131_142500", "20231224_180000" })
            {
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(sqlLogs, installation)).FullName, "Detail.txt"), installation);
            }

            Assert.True(await _service.SendReportAsync("Anna Lee", "anna@example.com", "555-0100", "Harbour View", "Setup stops."));

            var issue = SentIssues().Single();
            Assert.Equal("[Report] [Harbour View]", (string)issue["summary"]);
            var files = issue["files"].ToDictionary(file => (string)file["name"], file => Convert.FromBase64String((string)file["content"]));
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
            Assert.Equal(new[] { "ApplicationEventLog.evtx.zip", "AdditionalInfo.txt" }, issue["files"].Select(file => (string)file["name"]));
        }

        private JArray SentIssues() => JArray.Parse(File.ReadAllText(Path.Combine(_server.DataFolder, "MantisBT", "Issues.json")));

        /// <summary>
        /// The contents of the files of the archive.
        /// </summary>
        private static string[] Unzip(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                return archive.Entries.Where(entry => entry.Name.Length > 0 && entry.Name != "[Content_Types].xml")
                    .Select(entry => new StreamReader(entry.Open()).ReadToEnd()).ToArray();
            }
        }

        /// <summary>
        /// Event logs are exported by Windows itself.
        /// </summary>
        private sealed class ExportedEventLogs : IEventLogManager
        {
            public OperationResult<Stream> ExportEventLog(string logName, DateTime startDateTime) =>
                OperationResult.CreateSuccessful<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(logName + " events")));
        }
    }
}
