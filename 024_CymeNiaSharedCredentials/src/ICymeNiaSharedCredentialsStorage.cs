/*
 * Contract for storing and reading back the device id, device name, refresh token and user info.
 * Each TryGet method returns false when its value cannot be read.
 */
using CymeNia.SharedCredentials.DeviceUserInfo;

namespace CymeNia.SharedCredentials
{
    public interface ICymeNiaSharedCredentialsStorage
    {
        void StoreDeviceId(string deviceId);

        void StoreDeviceName(string deviceName);

        void StoreApiRefreshToken(string cymeNiaApiRefreshToken);

        void StoreUserInfo(UserInfo userInfo);

        bool TryGetDeviceId(out string deviceId);

        bool TryGetDeviceName(out string deviceName);

        bool TryGetApiRefreshToken(out string cymeNiaApiRefreshToken);

        bool TryGetUserInfo(out UserInfo userInfo);
    }
}
