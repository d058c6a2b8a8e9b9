/*
 * Supplies the device name, id and registration state, and raises an event when these change.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.Reporting.DeviceInfoProviders
{
    public interface IDeviceInfoProvider
    {
        event EventHandler DeviceInfoChanged;

        Task InitializeAsync();

        Task<string> GetDeviceNameAsync();

        Task<string> GetDeviceIdAsync();

        Task<bool> GetIsDeviceRegisteredAsync();
    }
}
