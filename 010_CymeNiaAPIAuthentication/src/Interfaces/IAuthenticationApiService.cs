/*
 * Contract for talking to the authentication server; each of the three operations returns its
 * outcome as an AuthenticationResponse.
 */
using System.Threading.Tasks;

using CymeNia.API.Authentication.AuthenticationApiService;

namespace CymeNia.API.Authentication.Interfaces
{
    public interface IAuthenticationApiService
    {
        Task<AuthenticationResponse> AuthenticateWithUsernameAndPasswordAsync(string username, string password);
        Task<AuthenticationResponse> AuthenticateWithAuthorizationCodeAsync(string authorizationCode);
        Task<AuthenticationResponse> RefreshAccessTokenAsync(string refreshToken);
    }
}
