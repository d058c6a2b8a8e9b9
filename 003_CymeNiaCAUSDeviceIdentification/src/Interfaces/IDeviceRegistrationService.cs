/*
 * Contract for device registration that exposes the stored device id and name and an event raised
 * after registration succeeds.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.CAUS.DeviceIdentification.Interfaces
{
    public interface IDeviceRegistrationService
    {
        bool IsDeviceRegistered { get; }

        string DeviceId { get; }

        string DeviceName { get; }

        event EventHandler DeviceRegistered;

        Task<bool> RegisterDeviceAsync(string deviceName);
    }
}
