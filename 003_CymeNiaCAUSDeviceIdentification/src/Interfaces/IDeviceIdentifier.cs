namespace CymeNia.CAUS.DeviceIdentification.Interfaces
{
    /// <summary>
    /// Gives the hardware id (fingerprint) of this machine, sent in the user agent at registration.
    /// </summary>
    public interface IDeviceIdentifier
    {
        string Identify();
    }
}
