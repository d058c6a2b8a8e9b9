using System.Linq;
using System.Management;
using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.DeviceIdentification.DeviceRegistration
{
    /// <summary>
    /// Reads the machine's hardware UUID (the SMBIOS UUID of the computer system product) through
    /// WMI.
    /// </summary>
    [UsedImplicitly]
    public class HardwareDeviceIdentifier : IDeviceIdentifier
    {
        public string Identify()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
            {
                using (var products = searcher.Get())
                {
                    return products.Cast<ManagementBaseObject>().Select(product => (string)product["UUID"]).FirstOrDefault();
                }
            }
        }
    }
}
