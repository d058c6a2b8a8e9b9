/*
 * Sealed plain record linking a device, keyed by a string, to an application with a maximum
 * version id.
 */
namespace CymeNia.UniversalInstaller.DomainModel.Entities {
    public sealed class DeviceApplicationXref {
        public int ApplicationId { get; set; }

        public string DeviceId { get; set; }

        public int MaxVersionId { get; set; }
    }
}
