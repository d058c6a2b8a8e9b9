/*
 * Immutable pair of device id and name that SentryClient attaches to reports as tags.
 */
namespace CymeNia.Sentry {
    public sealed class DeviceInfo {
        public string DeviceId { get; }
        public string DeviceName { get; }
        public DeviceInfo(string deviceId, string deviceName) {
            this.DeviceId = deviceId;
            this.DeviceName = deviceName;
        }
    }
}
