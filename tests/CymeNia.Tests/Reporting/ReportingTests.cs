using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CymeNia.Common.Archiving;
using CymeNia.Common.Configuration;
using CymeNia.Common;
using CymeNia.Common.EventLogManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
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
using CymeNia.SharedCredentials.DeviceUserInfo;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Reporting
{
    /// <summary>
    /// Reports as the program sends them: MantisBT for problem reports, Sentry for crashes, with the
    /// device and user 024 keeps in the registry.
    /// </summary>
    public class ReportingTests : IDisposable
    {
        private const string SharedKey = @"SOFTWARE\CymeNia";

        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly RegistryEditor _registryEditor = new RegistryEditor();
        private readonly NewtonsoftJsonSerializer _jsonSerializer = new NewtonsoftJsonSerializer();
        private readonly CymeNiaSharedCredentialsStorage _storage;
        private readonly string _connectorLogs = TestEnvironment.CreateTemporaryFolder();

        public ReportingTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
            _storage = new CymeNiaSharedCredentialsStorage(_registryEditor, _jsonSerializer);
            _storage.StoreDeviceId("device-17");
            _storage.StoreDeviceName("Front desk");
            _storage.StoreUserInfo(new UserInfo { Id = 42, Username = "anna", BuildingInfo = new BuildingInfo { Id = 7, Name = "Harbour View" } });

            TestEnvironment.UseMantisBT(_server);
            // An app-data folder of its own, where no other test's program writes its log.
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            ApplicationSettings.Set(typeof(ReportingService), "ConnectorLogsDirectory", _connectorLogs);
            ApplicationSettings.Set(typeof(ReportingService), "ApplicationLogsArchiveName", "UniversalInstallerLogs");
            ApplicationSettings.Set(typeof(SentryClient), "SentryDsn", $"http://public:secret@127.0.0.1:{_server.BaseUri.Port}/3");
            ApplicationSettings.Set(typeof(SentryClient), "IsEnabled", true);
        }

        public void Dispose()
        {
            _server.Dispose();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
        }

        [Fact]
        public async Task ProblemReportReachesMantisWithZippedLogs()
        {
            File.WriteAllText(Path.Combine(_connectorLogs, "connector.log"), "connector started");
            File.WriteAllText(Path.Combine(_connectorLogs, "notes.txt"), "not a log");
            var appLogs = Directory.CreateDirectory(Path.Combine(new CommonConfigManager().AppDataDirectory, "Logs")).FullName;
            File.WriteAllText(Path.Combine(appLogs, "installer.log"), "installation failed");

            var attachments = await CreateAttachmentsService().GetReportAttachmentsAsync(new[]
                { AttachmentType.ApplicationEventLog, AttachmentType.ConnectorLogs, AttachmentType.CurrentAppLog, AttachmentType.AdditionalInfo });
            var report = new ReportBuilderFactory().Create()
                .WithName("Anna Lee").WithEmail("anna@example.com").WithPhone("555-0100").WithBuilding("Harbour View")
                .WithMessage("The installer stops at 40%.").WithReportType(ReportType.Report).WithAttachments(attachments).Build();

            Assert.True(await CreateReportingService(out _).SendReportAsync(report));

            var request = _server.ReceivedOn("/api/rest/issues").Single();
            Assert.Equal("YOUR_API_TOKEN", request.Headers["Authorization"]);
            var issue = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(_server.DataFolder, "MantisBT", "Issues.json"))).Single();
            Assert.Equal("[Report] [Harbour View]", (string)issue["summary"]);
            Assert.Equal(string.Join(Environment.NewLine, "Name - Anna Lee", "Email - anna@example.com", "Phone - 555-0100",
                "Building - Harbour View", "--------------------------------------", "The installer stops at 40%.", ""), (string)issue["description"]);
            Assert.Equal((7, "Universal Installer", 5), ((int)issue["project"]["id"], (string)issue["project"]["name"], (int)issue["category"]["id"]));
            var files = issue["files"].ToDictionary(file => (string)file["name"], file => Convert.FromBase64String((string)file["content"]));
            Assert.Equal(new[] { "ApplicationEventLog.evtx.zip", "CymeNiaConnectorLogs.zip", "UniversalInstallerLogs.zip", "AdditionalInfo.txt" }, files.Keys);
            Assert.Equal(new[] { ("ApplicationEventLog.evtx", "Application events") }, Unzip(files["ApplicationEventLog.evtx.zip"]));
            Assert.Equal(new[] { ("connector.log", "connector started") }, Unzip(files["CymeNiaConnectorLogs.zip"]));
            Assert.Equal(new[] { ("installer.log", "installation failed") }, Unzip(files["UniversalInstallerLogs.zip"]));
            var additionalInfo = Encoding.UTF8.GetString(files["AdditionalInfo.txt"]);
            Assert.Contains("DeviceId - device-17", additionalInfo);
            Assert.Contains("DeviceName - Front desk", additionalInfo);
            Assert.Contains("Building Name - Harbour View", additionalInfo);
        }

        [Fact]
        public async Task FailedSendAnswersFalse()
        {
            var reportingService = CreateReportingService(out _);
            var report = new ReportBuilderFactory().Create().WithMessage("Crashed").WithReportType(ReportType.Crash).Build();

            ApplicationSettings.Set(typeof(MantisBTClient), "ProjectId", 99);
            Assert.False(await reportingService.SendReportAsync(report));

            ApplicationSettings.Set(typeof(MantisBTClient), "ProjectId", 7);
            _server.Dispose();
            Assert.False(await reportingService.SendReportAsync(report));
            Assert.False(File.Exists(Path.Combine(_server.DataFolder, "MantisBT", "Issues.json")));
        }

        [Fact]
        public async Task CrashReachesSentryWithLevelReleaseTagsAndUser()
        {
            var reportingService = CreateReportingService(out var sentryClient);
            await reportingService.InitializeAsync();

            RaiseUnhandledException(sentryClient, new InvalidOperationException("Setup file is damaged"));

            var sentryEvent = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_server.DataFolder, "Sentry", "3")).Single()));
            Assert.Equal(("fatal", "ApplicationSentryLogger"), ((string)sentryEvent["level"], (string)sentryEvent["logger"]));
            var version = new EnvironmentInfoService(_registryEditor).ApplicationVersion.ToString();
            Assert.Equal(version, (string)sentryEvent["release"]);
            var tags = sentryEvent["tags"].ToObject<System.Collections.Generic.Dictionary<string, string>>();
            Assert.Equal(("device-17", "Front desk", version, Environment.MachineName), (tags["DeviceId"], tags["DeviceName"], tags["AppVersion"], tags["MachineName"]));
            Assert.Equal(("42", "7", "Harbour View"), (tags["user_id"], tags["building_id"], tags["building_name"]));
            Assert.Equal("anna", (string)sentryEvent["user"]["username"]);
            Assert.Null(sentryEvent["user"]["email"]);
            Assert.Equal("Setup file is damaged", (string)sentryEvent["exception"]["values"].Last()["value"]);
        }

        [Fact]
        public async Task NoCrashIsSentWhenDisabledOrWithoutDsn()
        {
            ApplicationSettings.Set(typeof(SentryClient), "IsEnabled", false);
            var disabled = CreateReportingService(out var disabledClient);
            await disabled.InitializeAsync();
            RaiseUnhandledException(disabledClient, new InvalidOperationException("Disabled"));

            ApplicationSettings.Set(typeof(SentryClient), "IsEnabled", true);
            ApplicationSettings.Set(typeof(SentryClient), "SentryDsn", "");
            var withoutDsn = CreateReportingService(out var withoutDsnClient);
            await withoutDsn.InitializeAsync();
            RaiseUnhandledException(withoutDsnClient, new InvalidOperationException("No DSN"));

            Assert.Empty(_server.ReceivedOn("/api/"));
        }

        private ReportingService CreateReportingService(out SentryClient sentryClient)
        {
            var mantisConfiguration = new MantisBTConfiguration();
            var mantisClient = new MantisBTClient(mantisConfiguration, _jsonSerializer, new IssueDataContractFactory(mantisConfiguration));
            sentryClient = new SentryClient(new SentryClientConfiguration(), new EnvironmentInfoService(_registryEditor));
            return new ReportingService(mantisClient, sentryClient, new RegistryDeviceInfoProvider(_storage), new RegistryUserInfoProvider(_storage));
        }

        private ReportAttachmentsService CreateAttachmentsService()
        {
            var fileManager = new FileManager();
            var deviceInfoProvider = new RegistryDeviceInfoProvider(_storage);
            return new ReportAttachmentsService(new EnvironmentInfoService(_registryEditor), fileManager,
                new CompositeReportingInfoAppender(new IReportingInfoAppender[] { new DefaultReportingInfoAppender(_storage) }),
                new ExportingEventLogManager(), new ReportingConfiguration(), deviceInfoProvider, new CommonConfigManager(),
                new ReportAttachmentFactory(new ZipArchiver(fileManager), fileManager));
        }

        /// <summary>
        /// The runtime raises UnhandledException only as the process dies, so the exception is
        /// handed to the handler the Sentry client attached, as the runtime would hand it.
        /// </summary>
        private static void RaiseUnhandledException(SentryClient sentryClient, Exception exception)
        {
            var handlers = (UnhandledExceptionEventHandler)typeof(AppDomain)
                .GetField("UnhandledException", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
            foreach (var handler in handlers.GetInvocationList().Where(handler => handler.Target == sentryClient))
            {
                ((UnhandledExceptionEventHandler)handler)(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(exception, true));
            }
        }

        /// <summary>
        /// Event logs are exported by Windows itself.
        /// </summary>
        private sealed class ExportingEventLogManager : IEventLogManager
        {
            public OperationResult<Stream> ExportEventLog(string logName, DateTime startDateTime) =>
                OperationResult.CreateSuccessful<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(logName + " events")));
        }

        /// <summary>
        /// The files of the archive, without the content types list a zip package carries.
        /// </summary>
        private static (string, string)[] Unzip(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                return archive.Entries.Where(entry => entry.Name != "[Content_Types].xml").Select(entry => (entry.Name, new StreamReader(entry.Open()).ReadToEnd())).ToArray();
            }
        }
    }
}
