/*
 * Stores the device id, device name, API refresh token and user info as string values under one
 * registry key in the current-user hive, and reads them back. Every store goes through
 * StoreSharedValue, which creates the key first if it is missing. Every read goes through
 * TryGetStoredSharedValue. User info is serialized to JSON when stored and deserialized when read,
 * and a failed parse is logged and reported as absent.
 */
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.SharedCredentials.DeviceUserInfo;

namespace CymeNia.SharedCredentials
{
    [UsedImplicitly]
    public class CymeNiaSharedCredentialsStorage : ICymeNiaSharedCredentialsStorage
    {
        /// <summary>
        /// Registry path, relative to the current-user hive, that holds every shared value; all
        /// reads and writes use it.
        /// </summary>
        private const string CymeNiaSharedCredentialsRegistryKeyName = @"SOFTWARE\CymeNia";

        private const string DeviceIdRegistryValueName = "DeviceId";

        private const string DeviceNameRegistryValueName = "DeviceName";

        private const string RefreshTokenValueName = "RefreshToken";

        private const string UserInfoValueName = "UserInfo";

        private readonly IRegistryEditor _registryEditor;

        private readonly IJsonSerializer _jsonSerializer;

        public CymeNiaSharedCredentialsStorage(IRegistryEditor registryEditor, IJsonSerializer jsonSerializer)
        {
            _registryEditor = registryEditor;

            _jsonSerializer = jsonSerializer;
        }

        public void StoreDeviceId(string deviceId)
        {
            StoreSharedValue(DeviceIdRegistryValueName, deviceId);
        }

        public void StoreDeviceName(string deviceName)
        {
            StoreSharedValue(DeviceNameRegistryValueName, deviceName);
        }

        public void StoreApiRefreshToken(string cymeNiaApiRefreshToken)
        {
            StoreSharedValue(RefreshTokenValueName, cymeNiaApiRefreshToken);
        }

        public void StoreUserInfo(UserInfo userInfo)
        {
            // The whole object, including its nested building, unit and other info, is stored as a
            // single JSON string value.
            var userInfoJson = _jsonSerializer.Serialize(userInfo);
            StoreSharedValue(UserInfoValueName, userInfoJson);
        }

        public bool TryGetDeviceId(out string deviceId)
        {
            return TryGetStoredSharedValue(DeviceIdRegistryValueName, out deviceId);
        }

        public bool TryGetDeviceName(out string deviceName)
        {
            return TryGetStoredSharedValue(DeviceNameRegistryValueName, out deviceName);
        }

        public bool TryGetApiRefreshToken(out string cymeNiaApiRefreshToken)
        {
            return TryGetStoredSharedValue(RefreshTokenValueName, out cymeNiaApiRefreshToken);
        }

        /// <summary>
        /// Returns false when the value is missing or empty, or when deserialization throws an
        /// exception that IsCatchableExceptionType accepts; other exceptions propagate to the
        /// caller.
        /// </summary>
        public bool TryGetUserInfo(out UserInfo userInfo)
        {
            if (TryGetStoredSharedValue(UserInfoValueName, out var userInfoJson))
            {
                try
                {
                    userInfo = _jsonSerializer.Deserialize<UserInfo>(userInfoJson);
                    return true;    
                }
                catch (System.Exception e) when (e.IsCatchableExceptionType())
                {
                    LoggerContext.Current.LogWarning($"Failed to read UserInfo.", e);
                }
            }
            
            // Reached both when nothing is stored and after a logged parse failure; in either case
            // the out value is null.
            userInfo = null;
            return false;
        }

        private bool TryGetStoredSharedValue(string valueName, out string value)
        {
            value = _registryEditor.GetRegistryValue<string>(
                CymeNiaSharedCredentialsRegistryKeyName,
                valueName,
                RegistryHive.CurrentUser);

            // An empty string counts the same as a missing value, so storing an empty string makes
            // the matching TryGet method report false.
            return !string.IsNullOrEmpty(value);
        }

        private void StoreSharedValue(string valueName, string value)
        {
            // The key is checked and created first, so the value write always targets an existing
            // key.
            CreateRegistryKeyIfNotExists();
            _registryEditor.SetRegistryValue(
                CymeNiaSharedCredentialsRegistryKeyName,
                valueName, 
                value,
                RegistryHive.CurrentUser);
        }

        /// <summary>
        /// When the key already exists, CreateRegistryKey is not called.
        /// </summary>
        private void CreateRegistryKeyIfNotExists()
        {
            if (!_registryEditor.CheckRegistryKeyExists(CymeNiaSharedCredentialsRegistryKeyName, RegistryHive.CurrentUser))
            {
                _registryEditor.CreateRegistryKey(CymeNiaSharedCredentialsRegistryKeyName, RegistryHive.CurrentUser);
            }
        }
    }
}
