/*
 * Outcomes of asking the session for credentials, mapped from the flags of an authentication
 * response.
 */
namespace CymeNia.API.Authentication.UserSession
{
    public enum GetUserCredentialsStatus
    {
        Successful,
        InvalidCredentials,
        NetworkError,
        Unknown
    }
}
