using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.CAUS.DeviceIdentification.DeviceRegistration;
using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.SharedCredentials;
using CymeNia.Tests.Support;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.DeviceIdentification
{
    public class DeviceIdentificationTests : IDisposable
    {
        /// <summary>
        /// Current-user key that holds the shared credentials; it is deleted before and after each
        /// test so no test sees another's refresh token or device id.
        /// </summary>
        private const string SharedKey = @"SOFTWARE\CymeNia";

        /// <summary>
        /// Field initializers run before the constructor body, so the server is already running
        /// when the constructor reads its data folder and base URI.
        /// </summary>
        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly RegistryEditor _registryEditor = new RegistryEditor();
        private readonly NewtonsoftJsonSerializer _jsonSerializer = new NewtonsoftJsonSerializer();
        private readonly ICymeNiaSharedCredentialsStorage _storage;
        private readonly ICymeNiaApiService _apiService;

        public DeviceIdentificationTests()
        {
            // Must come before any registry access below, so that the delete and every later write
            // go to the temporary registry.
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
            // The server reads accounts from signin/users; the file name is the username, and the
            // JSON holds the password and the claims that sign-in returns.
            var users = Directory.CreateDirectory(Path.Combine(_server.DataFolder, "signin", "users")).FullName;
            File.WriteAllText(Path.Combine(users, "jdoe.json"), @"{""password"": ""secret"", ""claims"": {""sub"": ""42"",
                ""user_type"": {""id"": 3, ""name"": ""Resident""}, ""property"": {""id"": 9, ""name"": ""Tower""}}}");
            _storage = new CymeNiaSharedCredentialsStorage(_registryEditor, _jsonSerializer);
            _apiService = new CymeNiaApiService(new StandInConfiguration(_server.BaseUri), _jsonSerializer);
        }

        public void Dispose()
        {
            _server.Dispose();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
        }

        [Fact]
        public async Task SignsInAndKeepsTheSessionInTheSharedCredentials()
        {
            Assert.Equal(AuthResult.Successful, await CreateAuthenticationService().AuthenticateAsync("jdoe", "secret"));

            Assert.True(_storage.TryGetApiRefreshToken(out var refreshToken));
            // The refresh token kept in the registry must name a file the server created under
            // signin/refresh_tokens, which ties the stored session to the server's.
            Assert.True(File.Exists(Path.Combine(_server.DataFolder, "signin", "refresh_tokens", refreshToken + ".json")));
            // A second service instance reads the user info from storage, not from the instance
            // that signed in, so the session is expected to outlive the service object.
            var userInfo = CreateAuthenticationService().UserInfo;
            Assert.Equal((42, "jdoe", 3, "Resident", 9, "Tower"),
                (userInfo.Id, userInfo.Username, userInfo.TypeInfo.Id, userInfo.TypeInfo.Name, userInfo.BuildingInfo.Id, userInfo.BuildingInfo.Name));
            // The claims carry no unit, so the unit info is expected to stay null.
            Assert.Null(userInfo.UnitInfo);
        }

        [Fact]
        public async Task RefusedOrUnreachableSignInStoresNothing()
        {
            // A wrong password is expected to come back as UnknownError rather than a result of
            // its own.
            Assert.Equal(AuthResult.UnknownError, await CreateAuthenticationService().AuthenticateAsync("jdoe", "wrong"));

            // With the server stopped, the next sign-in fails at the connection and is expected to
            // report NetworkError.
            _server.Dispose();
            Assert.Equal(AuthResult.NetworkError, await CreateAuthenticationService().AuthenticateAsync("jdoe", "secret"));

            // Neither failed sign-in may leave a token or user info behind.
            Assert.False(_storage.TryGetApiRefreshToken(out _));
            Assert.Null(CreateAuthenticationService().UserInfo);
        }

        [Fact]
        public async Task RegistersTheDeviceOnce()
        {
            await CreateAuthenticationService().AuthenticateAsync("jdoe", "secret");
            var registration = CreateRegistrationService();
            var registered = 0;
            // The handler sits on the first service only, so the count cannot include events
            // raised by the second instance.
            registration.DeviceRegistered += (sender, e) => registered++;

            Assert.True(await registration.RegisterDeviceAsync("Front desk"));
            // The second registration, through a new service with another name, is expected to
            // succeed without adding a device: Single below fails on zero or two entries.
            Assert.True(await CreateRegistrationService().RegisterDeviceAsync("Back office"));

            var device = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(_server.DataFolder, "Devices", "Devices.json"))).Single();
            // The user agent joins the machine name with the fixed id from FixedDeviceIdentifier.
            Assert.Equal($"MACHINE_NAME={Environment.MachineName};HWID=hardware-7", (string)device["userAgent"]);
            Assert.Equal(1, registered);
            // The server-assigned Id has to match the first service's DeviceId, and its name stays
            // the first one given.
            Assert.Equal(((string)device["Id"], "Front desk"), (registration.DeviceId, registration.DeviceName));
            Assert.True(_storage.TryGetDeviceId(out var storedId));
            Assert.Equal((string)device["Id"], storedId);
        }

        [Fact]
        public async Task RefusedRegistrationLeavesTheDeviceUnregistered()
        {
            var registration = CreateRegistrationService();

            // No sign-in happens in this test, and the constructor cleared the shared key, so
            // registration is expected to be refused.
            Assert.False(await registration.RegisterDeviceAsync("Front desk"));

            Assert.False(registration.IsDeviceRegistered);
            // While unregistered, DeviceId throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => registration.DeviceId);
        }

        /// <summary>
        /// Each call builds a new service over the same storage and API service fields.
        /// </summary>
        private AuthenticationService CreateAuthenticationService()
        {
            return new AuthenticationService(_apiService, _storage, new DeviceUserInfoBuilder(_jsonSerializer));
        }

        private DeviceRegistrationService CreateRegistrationService()
        {
            // EnvironmentInfoService reads through the same registry editor, which also works on
            // the temporary registry.
            return new DeviceRegistrationService(_storage, _apiService, new EnvironmentInfoService(_registryEditor), new FixedDeviceIdentifier());
        }

        /// <summary>
        /// The hardware id comes from WMI, which only Windows has.
        /// </summary>
        private sealed class FixedDeviceIdentifier : IDeviceIdentifier
        {
            public string Identify() => "hardware-7";
        }

        private sealed class StandInConfiguration : ICymeNiaApiServiceConfiguration
        {
            public StandInConfiguration(Uri baseUri)
            {
                ApiServiceUri = AuthServiceUri = baseUri;
            }

            public Uri ApiServiceUri { get; }
            public Uri AuthServiceUri { get; }
            public string ClientId => "universal-installer";
            public string ClientSecret => "client-secret";
            public string ApplicationsSubscriptionKey => "applications-key";
            public string DevicesSubscriptionKey => "devices-key";
        }
    }
}
