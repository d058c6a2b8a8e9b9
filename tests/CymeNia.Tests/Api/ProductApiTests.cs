using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.API.Authentication.AuthenticationApiService;
using CymeNia.API.Authentication.UserSession;
using CymeNia.API.Implementations;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Api
{
    public class ProductApiTests
    {
        private static StandInServer StartServerWithApplications()
        {
            var server = ApiServer.Start();
            // Connector (1) is active with minimum version 10 and current version 11. Time Tracker
            // (2) is inactive and has no minimum version.
            ApiServer.WriteData(server, "Applications/Applications.json", @"[
                {""Id"": 1, ""Name"": ""Connector"", ""MinVersionId"": 10, ""CurrentVersionId"": 11, ""IsActive"": true},
                {""Id"": 2, ""Name"": ""Time Tracker"", ""MinVersionId"": null, ""CurrentVersionId"": 20, ""IsActive"": false}]");
            ApiServer.WriteData(server, "Applications/Versions.json", @"[
                {""Id"": 10, ""ApplicationId"": 1, ""ReleaseDateYMD"": ""2024-03-05"", ""Major"": ""2"", ""Minor"": ""1"", ""Revision"": ""0"", ""BuildNumber"": ""7""},
                {""Id"": 11, ""ApplicationId"": 1, ""ReleaseDateYMD"": ""2024-06-01"", ""Major"": ""2"", ""Minor"": ""2"", ""Revision"": ""0"", ""BuildNumber"": ""1""},
                {""Id"": 20, ""ApplicationId"": 2, ""ReleaseDateYMD"": ""2023-01-10"", ""Major"": ""1"", ""Minor"": ""0"", ""Revision"": ""0"", ""BuildNumber"": ""3""}]");
            // Version 11 of Connector needs Time Tracker at exactly version 20, as both the
            // minimum and the maximum.
            ApiServer.WriteData(server, "Applications/VersionDependencies.json", @"[
                {""ApplicationVersionId"": 11, ""DependsOnApplicationId"": 2, ""MinDependsOnVersionId"": 20, ""MaxDependsOnVersionId"": 20}]");
            return server;
        }

        private static async Task<CymeNiaApiService> SignInAsync()
        {
            var service = new CymeNiaApiService(new CymeNiaApiServiceConfiguration(), new NewtonsoftJsonSerializer());
            // The service keeps the session itself, so none of the later calls pass a token.
            var response = await service.AuthenticateAsync(ApiServer.Username, ApiServer.Password);
            Assert.True(response.IsSuccessful);
            // Its claims come from the access token, the user type as a JSON object.
            Assert.Contains(response.Claims, claim => claim.Type == ClaimNames.UserType && claim.Value.Contains("Tenant"));
            return service;
        }

        [Fact]
        public async Task SignedInClientListsApplicationsAndVersionsWithDependencies()
        {
            using (var server = StartServerWithApplications())
            {
                var service = await SignInAsync();

                // false lists only active applications and true lists all, as the asserts on
                // active and all show.
                var active = await service.GetApplicationsAsync(false);
                var all = await service.GetApplicationsAsync(true);
                // Only versions 10 and 11 come back, because version 20 belongs to the inactive
                // application. The empty id list filters nothing.
                var activeVersions = await service.GetApplicationVersionsAsync(false, new int[0], 0, 50);
                // With 1 and 1 the answer is version 11, the second of versions 10, 11 and 20.
                var secondPage = await service.GetApplicationVersionsAsync(true, new[] { 1, 2 }, 1, 1);
                var connectorVersions = await service.GetApplicationVersionsByApplicationIdAsync(1, 0, 50);

                Assert.Equal("Connector", active.Single().Name);
                Assert.Equal(new[] { 1, 2 }, all.Select(application => application.Id));
                Assert.Null(all.Last().MinVersionId);
                Assert.Equal(new[] { 10, 11 }, activeVersions.Select(version => version.Id));
                Assert.Equal(new Version(2, 2, 1, 0), activeVersions.Last().Version);
                Assert.Equal(new DateTime(2024, 6, 1), activeVersions.Last().ReleaseDate);
                var dependency = activeVersions.Last().VersionDependencies.Single();
                Assert.Equal(2, dependency.DependsOnApplicationId);
                Assert.Equal(20, dependency.MaxDependsOnVersionId);
                // A version without dependencies gives an empty list, not null.
                Assert.Empty(activeVersions.First().VersionDependencies);
                Assert.Equal(11, secondPage.Single().Id);
                Assert.Equal(new[] { 10, 11 }, connectorVersions.Select(version => version.Id));
                var request = server.ReceivedOn("/Applications/v2/Applications").First();
                // Only the prefix is checked: a bearer token in the form of a JWT.
                Assert.StartsWith("Bearer ey", request.Headers["Authorization"]);
                Assert.Equal("applications-key", request.Headers["Ocp-Apim-Subscription-Key"]);
            }
        }

        [Fact]
        public async Task RegistersDeviceAndRecordsItsApplications()
        {
            using (var server = StartServerWithApplications())
            {
                var service = await SignInAsync();

                // Guid.Parse throws if Value is not a GUID, which fails the test at this line.
                var deviceId = Guid.Parse((await service.GetNewDeviceIdAsync("CymeNia Universal Installer", "FRONT-DESK")).Value);
                var installed = new DateTime(2024, 7, 1, 0, 0, 0, DateTimeKind.Utc);
                var created = await service.CreateApplicationDeviceXrefAsync(
                    new ApplicationDeviceXrefDataContract(1, deviceId, 11, 10, installed, installed, installed));
                // The update changes only the fourth argument, from 10 to 11, and the last date,
                // moved one day on. The asserts read these back as InstalledVersionId and
                // ChangeDateUtc.
                var updated = await service.UpdateApplicationDeviceXrefAsync(
                    new ApplicationDeviceXrefDataContract(1, deviceId, 11, 11, installed, installed, installed.AddDays(1)));
                var applicationUpdated = await service.UpdateApplicationAsync(1, new UpdateApplicationDataContract(11, 11));
                var xrefs = await service.GetActiveApplicationDeviceXrefsForDeviceAsync(deviceId.ToString());
                // A device the server does not know gives false rather than an exception.
                var unknownDeviceUpdated = await service.UpdateApplicationDeviceXrefAsync(
                    new ApplicationDeviceXrefDataContract(1, Guid.NewGuid(), 11, 11, installed, installed, installed));

                Assert.True(created);
                Assert.True(updated);
                Assert.True(applicationUpdated);
                Assert.False(unknownDeviceUpdated);
                var xref = xrefs.Single();
                Assert.Equal(11, xref.InstalledVersionId);
                // The value read back is converted to UTC before it is compared with the UTC time
                // that was sent.
                Assert.Equal(installed.AddDays(1), xref.ChangeDateUtc.ToUniversalTime());
                // UpdateApplicationAsync(1, 11, 11) shows up as Connector's minimum version, 11,
                // where it was 10 before.
                Assert.Equal(11, (await service.GetApplicationsAsync(false)).Single().MinVersionId);
                Assert.Contains("FRONT-DESK", File.ReadAllText(Path.Combine(server.DataFolder, "Devices", "Devices.json")));
                Assert.Equal("devices-key", server.ReceivedOn("/Devices/v2/Devices/RegisterNewDevice").Single().Headers["Ocp-Apim-Subscription-Key"]);
                // After registering, every call names the device.
                Assert.Equal(deviceId.ToString(), server.ReceivedOn("/Applications/v2/DeviceXrefs").First().Headers["device-id"]);
            }
        }

        [Fact]
        public async Task UnauthorizedCallRefreshesOnceAndRetries()
        {
            using (var server = StartServerWithApplications())
            {
                var service = await SignInAsync();
                var expired = 0;
                service.SessionExpired += (sender, e) => expired++;

                ApiServer.RotateSigningKey(server);
                // The old access token is now refused. The call refreshes, retries and succeeds,
                // so Applications is hit twice and the last token request is a refresh grant.
                var applications = await service.GetApplicationsAsync(true);

                Assert.Equal(2, applications.Count);
                Assert.Equal(0, expired);
                Assert.Equal(2, server.ReceivedOn("/Applications/v2/Applications").Count);
                Assert.Contains("grant_type=refresh_token", server.ReceivedOn("/connect/token").Last().BodyText);

                // When the refresh is refused too, the call gives up and the session expires.
                ApiServer.RotateSigningKey(server);
                // With the key rotated again and the stored refresh tokens deleted, both the
                // access token and its refresh are refused.
                Directory.Delete(Path.Combine(server.DataFolder, "signin", "refresh_tokens"), true);
                var created = await service.CreateApplicationVersionAsync(
                    new ApplicationVersionDataContract(1, new Version(2, 3, 0, 0), "https://files.example/c.msi", null, DateTime.UtcNow, DateTime.UtcNow));

                Assert.False(created);
                // The check is only that SessionExpired was raised at least once.
                Assert.NotEqual(0, expired);
                // A single request reached Versions, so the call is not retried after the refresh
                // is refused.
                Assert.Single(server.ReceivedOn("/Applications/v2/Versions"));
            }
        }

        [Fact]
        public async Task ApiServiceBaseSendsTheSessionTokenAndRefreshesOnUnauthorized()
        {
            using (var server = StartServerWithApplications())
            {
                var authentication = new AuthenticationApiService(new AuthenticationApiServiceConfiguration(), new NewtonsoftJsonSerializer());
                var signIn = await authentication.AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, ApiServer.Password);
                var session = new ApiSessionService(authentication);
                // The session gets the real lifetime, so only the server's 401 after the key
                // rotation can trigger the refresh.
                session.SetCredentials(signIn.AccessToken, signIn.RefreshToken, signIn.AccessTokenLifetime);
                // The test keeps this provider to compare its DeviceId with the id the call
                // returns.
                var deviceIdProvider = new DeviceIdProvider();
                var service = new CausApiService(
                    new ApiServiceConfiguration(),
                    new NewtonsoftJsonSerializer(),
                    session,
                    new EnvironmentInfoService(new RegistryEditor()),
                    new CausApiServiceConfiguration(),
                    deviceIdProvider);

                ApiServer.RotateSigningKey(server);
                var response = await service.GetNewDeviceIdAsync("CymeNia Universal Installer", "FRONT-DESK");

                // After the call, the provider given to the service holds the same id that the
                // answer carries.
                Assert.Equal(deviceIdProvider.DeviceId, response.Value);
                // CausApiService posts to a different path than CymeNiaApiService, which uses
                // /Devices/v2/Devices/RegisterNewDevice.
                var sent = server.ReceivedOn("/Devices/v2/RegisterNewDevice");
                Assert.Equal(2, sent.Count);
                Assert.Equal("Bearer " + signIn.AccessToken, sent[0].Headers["Authorization"]);
                // The retry carries the refreshed token, not the one from sign-in.
                Assert.NotEqual(sent[0].Headers["Authorization"], sent[1].Headers["Authorization"]);

                // Without credentials (the refresh refused) nothing is sent.
                session.SetCredentials("never-issued");
                var expired = 0;
                session.SessionExpired += (sender, e) => expired++;

                Assert.Null(await service.GetNewDeviceIdAsync("CymeNia Universal Installer", "FRONT-DESK"));
                Assert.Equal(1, expired);
                Assert.Equal(2, server.ReceivedOn("/Devices/v2/RegisterNewDevice").Count);
            }
        }
    }
}
