/*
 * Supplies the device id and name from the shared credentials storage and caches them in fields.
 * InitializeAsync fills the cache when a device id can be read, and otherwise sets both values to
 * empty strings. Each getter returns a non-empty cached value, or else asks the storage again and
 * writes what it reads back into the cache.
 */
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.SharedCredentials;

namespace CymeNia.Reporting.DeviceInfoProviders
{
    /// <summary>
    /// Provides device info from the Windows registry.
    /// </summary>
    [UsedImplicitly]
    public class RegistryDeviceInfoProvider : IDeviceInfoProvider
    {
        private readonly ICymeNiaSharedCredentialsStorage _sharedCredentialsStorage;
        /// <summary>
        /// Null and empty both mean "not yet known" to the getters.
        /// </summary>
        private string _deviceId;
        private string _deviceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryDeviceInfoProvider"/> class.
        /// </summary>
        /// <param name="sharedCredentialsStorage">Shared credentials info.</param>
        public RegistryDeviceInfoProvider(ICymeNiaSharedCredentialsStorage sharedCredentialsStorage)
        {
            _sharedCredentialsStorage = sharedCredentialsStorage;
        }

        #region IDeviceInfoProvider implementation

        /// <inheritdoc />
        public event EventHandler DeviceInfoChanged;

        /// <inheritdoc />
        public async Task InitializeAsync()
        {
            if (await GetIsDeviceRegisteredAsync())
            {
                _deviceId = await GetDeviceIdAsync();
                _deviceName = await GetDeviceNameAsync();
            }
            else
            {
                // Empty strings do not stop later lookups: the next getter call finds the cache
                // empty and queries the storage again, so a device registered after initialization
                // is still picked up.
                _deviceName = _deviceId = string.Empty;
            }
        }

        /// <inheritdoc />
        public Task<string> GetDeviceNameAsync()
        {
            if (!string.IsNullOrEmpty(_deviceName))
            {
                return Task.FromResult(_deviceName);
            }

            // The out argument writes straight into the cache field whether or not the lookup
            // succeeds; only a successful lookup returns that value.
            if (_sharedCredentialsStorage.TryGetDeviceName(out _deviceName))
            {
                return Task.FromResult(_deviceName);
            }

            return Task.FromResult(string.Empty);
        }

        /// <inheritdoc />
        public Task<string> GetDeviceIdAsync()
        {
            if (!string.IsNullOrEmpty(_deviceId))
            {
                return Task.FromResult(_deviceId);
            }

            if (_sharedCredentialsStorage.TryGetDeviceId(out _deviceId))
            {
                return Task.FromResult(_deviceId);
            }

            return Task.FromResult(string.Empty);
        }

        /// <inheritdoc />
        public Task<bool> GetIsDeviceRegisteredAsync()
        {
            // A device counts as registered exactly when a device id can be read; the id itself is
            // discarded and the cache is left untouched.
            var isDeviceRegistered = _sharedCredentialsStorage.TryGetDeviceId(out _);
            return Task.FromResult(isDeviceRegistered);
        }

        #endregion
    }
}
