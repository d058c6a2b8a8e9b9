using System;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.SharedCredentials;
using CymeNia.SharedCredentials.DeviceUserInfo;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.SharedCredentials
{
    public class CymeNiaSharedCredentialsStorageTests : IDisposable
    {
        private const string Key = @"SOFTWARE\CymeNia";

        private readonly RegistryEditor _registryEditor;

        public CymeNiaSharedCredentialsStorageTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            _registryEditor.DeleteRegistryKey(Key, RegistryHive.CurrentUser);
        }

        public void Dispose()
        {
            _registryEditor.DeleteRegistryKey(Key, RegistryHive.CurrentUser);
        }

        [Fact]
        public void StoresAndReadsBackTheSharedCredentials()
        {
            var storage = CreateStorage();
            storage.StoreDeviceId("device-7");
            storage.StoreDeviceName("Front desk");
            storage.StoreApiRefreshToken("refresh-token");
            storage.StoreUserInfo(new UserInfo
            {
                Id = 42,
                Username = "jdoe",
                TypeInfo = new UserTypeInfo { Id = 3, Name = "Manager" },
                BuildingInfo = new BuildingInfo { Id = 9, Name = "Tower" }
            });

            // What another CymeNia application finds in the registry.
            Assert.Equal("device-7", _registryEditor.GetRegistryValue<string>(Key, "DeviceId", RegistryHive.CurrentUser));
            Assert.Contains("\"Username\":\"jdoe\"", _registryEditor.GetRegistryValue<string>(Key, "UserInfo", RegistryHive.CurrentUser));

            storage = CreateStorage();
            Assert.True(storage.TryGetDeviceId(out var deviceId));
            Assert.True(storage.TryGetDeviceName(out var deviceName));
            Assert.True(storage.TryGetApiRefreshToken(out var refreshToken));
            Assert.True(storage.TryGetUserInfo(out var userInfo));
            Assert.Equal(("device-7", "Front desk", "refresh-token"), (deviceId, deviceName, refreshToken));
            Assert.Equal((42, "jdoe", "Manager", "Tower"), (userInfo.Id, userInfo.Username, userInfo.TypeInfo.Name, userInfo.BuildingInfo.Name));
            Assert.Null(userInfo.UnitInfo);
        }

        [Fact]
        public void MissingEmptyOrUnreadableValuesReadAsNotStored()
        {
            var storage = CreateStorage();
            Assert.False(storage.TryGetDeviceId(out _));
            Assert.False(storage.TryGetUserInfo(out _));

            storage.StoreApiRefreshToken(string.Empty);
            _registryEditor.SetRegistryValue(Key, "UserInfo", "{not json", RegistryHive.CurrentUser);

            Assert.False(storage.TryGetApiRefreshToken(out _));
            Assert.False(storage.TryGetUserInfo(out var userInfo));
            Assert.Null(userInfo);
        }

        private ICymeNiaSharedCredentialsStorage CreateStorage()
        {
            return new CymeNiaSharedCredentialsStorage(_registryEditor, new NewtonsoftJsonSerializer());
        }
    }
}
