/*
 * Contract for the crash reporter: initialize once, then attach device and user details to later
 * reports.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace CymeNia.Sentry.Interfaces {
    public interface ISentryClient {
        void Initialize();
        void UpdateDeviceInfo(DeviceInfo deviceInfo);
        void UpdateUserInfo(UserContactInfo userContactInfo, IReadOnlyCollection<Claim> claims);
    }
}
