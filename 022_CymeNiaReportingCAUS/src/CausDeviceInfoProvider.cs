/*
 * Supplies a device id and name for reporting by reading them from a device registration service
 * and caching them in two fields. InitializeAsync fills the cache at once if the device is
 * registered; otherwise it empties the cache and waits for the service's DeviceRegistered event.
 * That handler copies both values and raises DeviceInfoChanged.
 */
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Reporting.DeviceInfoProviders;
using System;
using System.Threading.Tasks;
using CymeNia.CAUS.DeviceIdentification.Interfaces;

namespace CymeNia.Reporting.CAUS
{
    [UsedImplicitly]
    public class CausDeviceInfoProvider : IDeviceInfoProvider
    {
        #region Fields

        private readonly IDeviceRegistrationService _deviceRegistrationService;

        /// <summary>
        /// The cache is null until InitializeAsync runs, empty while the device is unregistered,
        /// and filled once the service reports registration.
        /// </summary>
        private string _deviceId;
        private string _deviceName;

        #endregion

        #region Events

        public event EventHandler DeviceInfoChanged;

        #endregion

        #region Constructors

        public CausDeviceInfoProvider(IDeviceRegistrationService deviceRegistrationService)
        {
            _deviceRegistrationService = deviceRegistrationService;
        }

        #endregion

        #region Methods

        public async Task InitializeAsync()
        {
            var isDeviceRegistered = await GetIsDeviceRegisteredAsync();

            if (isDeviceRegistered)
            {
                // Both fields are still null here, so each getter falls through to the service and
                // caches its value.
                _deviceId = await GetDeviceIdAsync();
                _deviceName = await GetDeviceNameAsync();
            }
            else
            {
                _deviceName = _deviceId = string.Empty;

                // Waiting for registration lets the cache be filled and listeners told later; the
                // handler removes itself, so it runs once.
                _deviceRegistrationService.DeviceRegistered += DeviceRegistrationServiceOnDeviceRegistered;
            }
        }

        public Task<string> GetDeviceNameAsync()
        {
            // An empty cache counts as a miss, so a later call can still pick up the name after
            // registration without the event.
            if (!string.IsNullOrEmpty(_deviceName))
            {
                return Task.FromResult(_deviceName);
            }

            if (_deviceRegistrationService.IsDeviceRegistered)
            {
                _deviceName = _deviceRegistrationService.DeviceName;
            }

            return Task.FromResult(_deviceName);
        }

        public Task<string> GetDeviceIdAsync()
        {
            if (!string.IsNullOrEmpty(_deviceId))
            {
                return Task.FromResult(_deviceId);
            }

            if (_deviceRegistrationService.IsDeviceRegistered)
            {
                _deviceId = _deviceRegistrationService.DeviceId;
            }

            return Task.FromResult(_deviceId);
        }

        public Task<bool> GetIsDeviceRegisteredAsync()
        {
            return Task.FromResult(_deviceRegistrationService.IsDeviceRegistered);
        }

        private void DeviceRegistrationServiceOnDeviceRegistered(object sender, EventArgs eventArgs)
        {
            _deviceRegistrationService.DeviceRegistered -= DeviceRegistrationServiceOnDeviceRegistered;

            _deviceId = _deviceRegistrationService.DeviceId;
            _deviceName = _deviceRegistrationService.DeviceName;

            // This is raised after both fields are set, so listeners that call the getters see the
            // new values.
            DeviceInfoChanged.RaiseEvent(this);
        }

        #endregion
    }
}
