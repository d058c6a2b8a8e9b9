/*
 * Builds the program's service graph from its composition root. Before any service is resolved, it
 * registers fakes for process launch, installed-product lookup, Windows folders and network
 * settings, so every resolved service is built with them. The constructor also isolates state: a
 * temporary registry with the known keys deleted, a temporary app data folder, and application ids
 * that match the served catalogue. Tests use the helpers to write the catalogue and files on the
 * server, to sign in through a separate API client, and to mark the Connector as installed.
 * Dispose deletes the keys again and stops the server.
 */
using System;
using System.IO;
using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.Common.Configuration;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Connector.Monitoring.Interfaces;
using CymeNia.SharedCredentials;
using CymeNia.Tests.Api;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.Applications;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.UserSession;
using CymeNia.UniversalInstaller.UI;
using ServerStandIn;
using Unity;
using ConnectorMonitoringStorage = CymeNia.Connector.Monitoring.ConnectorMonitoring.ConnectorMonitoringStorage;

namespace CymeNia.Tests.Foundation.Services
{
    /// <summary>
    /// The Foundation services from the program's composition root, against the server stand-in
    /// and Mono's registry. Only the process start (msiexec and the vendor setups), the Windows
    /// Installer API, the Windows folders and the network check's public sites are replaced.
    /// </summary>
    internal sealed class FoundationServices : IDisposable
    {
        /// <summary>
        /// These are registry keys the services read to detect installs. Tests set and delete them
        /// directly through RegistryEditor.
        /// </summary>
        public const string ConnectorKey = @"SOFTWARE\CymeNia\CymeNia Connector";
        public const string ConciergeLinkSqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\CONCIERGELINKSQL\MSSQLServer\CurrentVersion";
        public const string EpsonKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EPSON Advanced Printer Driver 5 For TM-T20";
        public const string MotorolaKey = @"SOFTWARE\Motorola\Motorola Scanners\CoreScanner";
        /// <summary>
        /// The parent of ConnectorKey. DeleteKeys removes it in the current-user hive and in the
        /// editor's default hive.
        /// </summary>
        private const string SharedKey = @"SOFTWARE\CymeNia";

        /// <summary>
        /// Started in the field initializer, so the server is running before the constructor body
        /// builds the network settings from BaseUri.
        /// </summary>
        public readonly StandInServer Server = ApiServer.Start();
        public readonly RegistryEditor RegistryEditor = new RegistryEditor();
        public readonly SetupLauncher Launcher = new SetupLauncher();
        public readonly InstalledMsiProducts MsiProducts = new InstalledMsiProducts();
        public readonly string LocalAppData;
        public readonly NewtonsoftJsonSerializer JsonSerializer = new NewtonsoftJsonSerializer();
        public readonly CymeNiaSharedCredentialsStorage Storage;
        public readonly ConnectorMonitoringStorage MonitoringStorage;
        public readonly UserSessionService Session;
        public readonly ApplicationInstallationService Installation;
        public readonly ApplicationService Applications;
        public readonly DriverInstallationService Drivers;

        public FoundationServices()
        {
            // This must come before DeleteKeys so the deletions hit the temporary registry.
            TestEnvironment.UseTemporaryRegistry();
            DeleteKeys();
            ApplicationSettings.Set(typeof(CommonConfigManager), "AppDataDirectory", TestEnvironment.CreateTemporaryFolder());
            // The product API's ids of the applications, which App.config leaves at 011's default 0.
            foreach (var (name, id) in new[] { ("ConnectorId", 1), ("ConciergeLinkId", 2), ("TimeTrackerId", 3), ("KeyLinkId", 4) })
            {
                // Ids 1 and 2 match the Connector and ConciergeLink in PublishApplications. No
                // catalogue entry uses 3 or 4.
                ApplicationSettings.Set(typeof(ApplicationIdentifiers), name, id);
            }

            var environment = new TemporaryWindowsFolders(TestEnvironment.CreateTemporaryFolder());
            LocalAppData = environment.ApplicationDataLocalDirectory;
            var container = new CompositionRoot().Container;
            // These registrations must come before the Resolve calls below, or the services would
            // be built with the composition root's own bindings.
            container.RegisterInstance<ILauncher>(Launcher);
            container.RegisterInstance<IProductCodeInfoViewer>(MsiProducts);
            container.RegisterInstance<IUpgradeCodeInfoViewer>(MsiProducts);
            container.RegisterInstance<IEnvironmentInfoService>(environment);
            container.RegisterInstance<INetworkManagerSettings>(new LoopbackNetworkManagerSettings(Server.BaseUri));
            // The casts give the tests the concrete classes behind the interfaces.
            Storage = (CymeNiaSharedCredentialsStorage)container.Resolve<ICymeNiaSharedCredentialsStorage>();
            MonitoringStorage = (ConnectorMonitoringStorage)container.Resolve<IConnectorMonitoringStorage>();
            Installation = (ApplicationInstallationService)container.Resolve<IApplicationInstallationService>();
            Applications = (ApplicationService)container.Resolve<IApplicationService>();
            Drivers = (DriverInstallationService)container.Resolve<IDriverInstallationService>();
            Session = (UserSessionService)container.Resolve<IUserSessionService>();
        }

        /// <summary>
        /// Another CymeNia application signs in with its own client and leaves the refresh token
        /// in the shared credentials.
        /// </summary>
        public void SignInElsewhere()
        {
            // A separate API client signs in, so the installer's session service starts with only
            // what this leaves in the shared Storage.
            var otherApplication = new CymeNiaApiService(new CymeNiaApiServiceConfiguration(), JsonSerializer);
            var signIn = new AuthenticationService(otherApplication, Storage, new DeviceUserInfoBuilder(JsonSerializer));
            // .Result blocks on the sign-in. Any result other than Successful stops the test here
            // instead of later at RestoreSessionAsync.
            if (signIn.AuthenticateAsync(ApiServer.Username, ApiServer.Password).Result != AuthResult.Successful)
            {
                throw new InvalidOperationException("The stand-in refused the sign-in.");
            }
        }

        /// <summary>
        /// Connector (id 1) and Concierge Link (id 2), whose current version needs the current
        /// Connector, plus an application the installer does not handle.
        /// </summary>
        public void PublishApplications()
        {
            // Application 9 has no ApplicationIdentifiers setting, so it is the entry the load
            // skips.
            ApiServer.WriteData(Server, "Applications/Applications.json", @"[
                {""Id"": 1, ""Name"": ""Connector"", ""CurrentVersionId"": 11, ""IsActive"": true},
                {""Id"": 2, ""Name"": ""Concierge Link"", ""CurrentVersionId"": 21, ""IsActive"": true},
                {""Id"": 9, ""Name"": ""Lobby Display"", ""CurrentVersionId"": 90, ""IsActive"": true}]");
            ApiServer.WriteData(Server, "Applications/Versions.json", $@"[
                {Version(10, 1, "2024-03-05", "2.1.0.7", "connector-2.1.msi")}, {Version(11, 1, "2024-06-01", "2.2.0.1", "connector.msi")},
                {Version(21, 2, "2024-06-15", "1.1.0.0", "conciergelink.msi")}, {Version(90, 9, "2024-01-01", "1.0.0.0", "lobby.msi")}]");
            ApiServer.WriteData(Server, "Applications/VersionDependencies.json",
                @"[{""ApplicationVersionId"": 21, ""DependsOnApplicationId"": 1, ""MinDependsOnVersionId"": 11, ""MaxDependsOnVersionId"": 11}]");
        }

        public byte[] ServeFile(string name, byte[] content)
        {
            // The catalogue's InstallUrl values point into files/.
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "files"));
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "files", name), content);
            return content;
        }

        /// <summary>
        /// What the Connector's setup leaves: its folder with both programs and the registry key.
        /// </summary>
        public void MarkConnectorInstalled(string version) => MarkConnectorInstalled(RegistryEditor, version);

        public static void MarkConnectorInstalled(IRegistryEditor registryEditor, string version)
        {
            // Each call makes a new folder, so calling again points Path at a new install folder.
            var folder = TestEnvironment.CreateTemporaryFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Manager"));
            File.WriteAllText(Path.Combine(folder, "CymeNia.BLC.exe"), string.Empty);
            File.WriteAllText(Path.Combine(folder, "Manager", "CymeNia.BLC.Manager.exe"), string.Empty);
            // Path goes to a folder holding both programs, and Version is read back as the
            // installed version.
            registryEditor.SetRegistryValue(ConnectorKey, "Path", folder);
            registryEditor.SetRegistryValue(ConnectorKey, "Version", version);
        }

        public void Dispose()
        {
            DeleteKeys();
            Server.Dispose();
        }

        private void DeleteKeys()
        {
            // The shared credentials live under SharedKey in the current-user hive, so this
            // removes tokens and user info left by a sign-in.
            RegistryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
            foreach (var key in new[] { SharedKey, ConciergeLinkSqlKey, EpsonKey, MotorolaKey })
            {
                RegistryEditor.DeleteRegistryKey(key);
            }
        }

        /// <summary>
        /// The version needs four dotted parts, because parts[0] to parts[3] are all read.
        /// </summary>
        private string Version(int id, int applicationId, string releaseDate, string version, string file)
        {
            var parts = version.Split('.');
            // Doubled braces are literal braces in the interpolated string. The version parts go
            // out as JSON strings, not numbers.
            return $@"{{""Id"": {id}, ""ApplicationId"": {applicationId}, ""ReleaseDateYMD"": ""{releaseDate}"", ""Major"": ""{parts[0]}"", ""Minor"": ""{parts[1]}"",
                ""BuildNumber"": ""{parts[2]}"", ""Revision"": ""{parts[3]}"", ""InstallUrl"": ""{Server.BaseUri}files/{file}""}}";
        }
    }
}
