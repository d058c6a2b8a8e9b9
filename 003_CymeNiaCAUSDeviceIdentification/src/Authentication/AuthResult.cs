/*
 * Outcome codes that AuthenticationService.AuthenticateAsync returns for a login attempt.
 */
namespace CymeNia.CAUS.DeviceIdentification.Authentication
{
    public enum AuthResult
    {
        UnknownError,
        NetworkError,
        Successful
    }
}
