/*
 * Registers this device with the API service and keeps the returned device id and the given name
 * in shared credentials storage. Each property reads that storage on every access. Registration
 * sends a user agent built from the machine name and hardware id, stores both values on success
 * and then raises DeviceRegistered.
 */
using System;
using System.Threading.Tasks;

using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.SystemUtilities;
using CymeNia.SharedCredentials;

namespace CymeNia.CAUS.DeviceIdentification.DeviceRegistration
{
    [UsedImplicitly]
    public class DeviceRegistrationService : IDeviceRegistrationService
    {
        private readonly ICymeNiaSharedCredentialsStorage _cymeNiaSharedCredentialsStorage;
        private readonly ICymeNiaApiService _cymeNiaApiService;
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IDeviceIdentifier _deviceIdentifier;

        public bool IsDeviceRegistered => _cymeNiaSharedCredentialsStorage.TryGetDeviceId(out _);

        public string DeviceId
        {
            get
            {
                // DeviceId and DeviceName throw InvalidOperationException instead of returning
                // null, so callers should check IsDeviceRegistered first.
                if (!_cymeNiaSharedCredentialsStorage.TryGetDeviceId(out string deviceId))
                {
                    throw new InvalidOperationException("Device is not registered.");
                }

                return deviceId;
            }
        }

        public string DeviceName
        {
            get
            {
                if (!_cymeNiaSharedCredentialsStorage.TryGetDeviceName(out string deviceName))
                {
                    throw new InvalidOperationException("Device is not registered.");
                }

                return deviceName;
            }
        }

        public event EventHandler DeviceRegistered;

        public DeviceRegistrationService(
            ICymeNiaSharedCredentialsStorage cymeNiaSharedCredentialsStorage,
            ICymeNiaApiService cymeNiaApiService,
            IEnvironmentInfoService environmentInfoService,
            IDeviceIdentifier deviceIdentifier)
        {
            _cymeNiaSharedCredentialsStorage = cymeNiaSharedCredentialsStorage;
            _cymeNiaApiService = cymeNiaApiService;
            _environmentInfoService = environmentInfoService;
            _deviceIdentifier = deviceIdentifier;
        }

        public async Task<bool> RegisterDeviceAsync(string deviceName)
        {
            // A device that is already registered returns true without calling the API, so the
            // stored name is not replaced by the new deviceName.
            if (IsDeviceRegistered)
            {
                return true;
            }

            string userAgent = GetUserAgent();

            var response = await _cymeNiaApiService.GetNewDeviceIdAsync(userAgent, deviceName);

            // Casting to object compares the reference directly and bypasses any == overload on
            // the response type; a null response counts as failure and nothing is stored.
            if ((object)response == null)
            {
                return false;
            }

            string deviceId = response.Value;

            // The id and name are stored before the event fires, so handlers can already read
            // DeviceId and DeviceName.
            _cymeNiaSharedCredentialsStorage.StoreDeviceId(deviceId);
            _cymeNiaSharedCredentialsStorage.StoreDeviceName(deviceName);

            DeviceRegistered.RaiseEvent(this);

            return true;
        }

        private string GetUserAgent()
        {
            string hardwareId = _deviceIdentifier.Identify();
            string machineName = _environmentInfoService.MachineName;

            // For machine name PC1 and hardware id ABC, this gives MACHINE_NAME=PC1;HWID=ABC.
            return $"MACHINE_NAME={machineName};HWID={hardwareId}";
        }
    }
}
