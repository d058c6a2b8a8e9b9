/*
 * Contract for logging a user in and for reading the stored user information, which may be null
 * when none has been stored.
 */
using System.Threading.Tasks;

using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.Common.Annotations;
using CymeNia.SharedCredentials.DeviceUserInfo;

namespace CymeNia.CAUS.DeviceIdentification.Interfaces
{
    public interface IAuthenticationService
    {
        [CanBeNull]
        UserInfo UserInfo { get; }

        Task<AuthResult> AuthenticateAsync(string username, string password);
    }
}
