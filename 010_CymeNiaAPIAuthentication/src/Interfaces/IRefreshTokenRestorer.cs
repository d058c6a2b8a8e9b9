/*
 * Fallback source of fresh tokens that the session service tries, in registration order, after a
 * refresh fails.
 */
using System.Threading.Tasks;
using CymeNia.API.Authentication.AuthenticationApiService;

namespace CymeNia.API.Authentication.Interfaces
{
    public interface IRefreshTokenRestorer
    {
        Task<AuthenticationResponse> RestoreRefreshTokenAsync();
    }
}
