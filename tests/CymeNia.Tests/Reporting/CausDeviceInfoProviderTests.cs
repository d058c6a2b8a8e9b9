/*
 * Registers a device against a local API server and checks what CausDeviceInfoProvider reports
 * before and after. Before registration it must report nothing. After it, it must report the id
 * the server stored and the given name, and raise DeviceInfoChanged exactly once. The
 * authentication and registration services share one credential storage kept under the current
 * user's SOFTWARE\CymeNia key. The constructor and Dispose delete that key, so each test starts
 * unregistered.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.CAUS.DeviceIdentification.DeviceRegistration;
using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Reporting.CAUS;
using CymeNia.SharedCredentials;
using CymeNia.Tests.Api;
using CymeNia.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CymeNia.Tests.Reporting
{
    public class CausDeviceInfoProviderTests : IDisposable
    {
        private const string SharedKey = @"SOFTWARE\CymeNia";

        private readonly RegistryEditor _registryEditor = new RegistryEditor();

        public CausDeviceInfoProviderTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
        }

        public void Dispose()
        {
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
        }

        [Fact]
        public async Task ReportsTheDeviceOnceItIsRegistered()
        {
            using (var server = ApiServer.Start())
            {
                var serializer = new NewtonsoftJsonSerializer();
                var storage = new CymeNiaSharedCredentialsStorage(_registryEditor, serializer);
                var apiService = new CymeNiaApiService(new CymeNiaApiServiceConfiguration(), serializer);
                // Authenticating first puts credentials into the shared storage that the
                // registration service reads.
                await new AuthenticationService(apiService, storage, new DeviceUserInfoBuilder(serializer)).AuthenticateAsync(ApiServer.Username, ApiServer.Password);
                var registration = new DeviceRegistrationService(storage, apiService, new EnvironmentInfoService(_registryEditor), new FixedDeviceIdentifier());
                var provider = new CausDeviceInfoProvider(registration);
                var changes = 0;
                provider.DeviceInfoChanged += (sender, e) => changes++;

                // The provider is initialized before registering, so the registration is observed
                // as a change rather than loaded at start.
                await provider.InitializeAsync();
                Assert.False(await provider.GetIsDeviceRegisteredAsync());
                // When no device is registered, the id and name come back as empty strings.
                Assert.Equal((string.Empty, string.Empty), (await provider.GetDeviceIdAsync(), await provider.GetDeviceNameAsync()));

                Assert.True(await registration.RegisterDeviceAsync("Front desk"));

                // This reads the device the server recorded in its data folder; Single also
                // requires that exactly one was stored.
                var device = JArray.Parse(File.ReadAllText(Path.Combine(server.DataFolder, "Devices", "Devices.json"))).Single();
                // The provider learned of the registration through the registration service it
                // wraps, without being initialized again.
                Assert.Equal(1, changes);
                Assert.True(await provider.GetIsDeviceRegisteredAsync());
                Assert.Equal(((string)device["Id"], "Front desk"), (await provider.GetDeviceIdAsync(), await provider.GetDeviceNameAsync()));
            }
        }

        /// <summary>
        /// The hardware id comes from WMI, which only Windows has.
        /// </summary>
        private sealed class FixedDeviceIdentifier : IDeviceIdentifier
        {
            /// <summary>
            /// A fixed id keeps the device the same on every machine the tests run on.
            /// </summary>
            public string Identify() => "hardware-7";
        }
    }
}
