/*
 * Result handed to callers of the session service: a status plus the access token, which is the
 * stored token on success and an empty string on failure. IsSuccessful is derived from Status, so
 * the two cannot disagree.
 */
using CymeNia.Common.Annotations;

namespace CymeNia.API.Authentication.UserSession
{
    public class GetUserCredentialsResult
    {
        [CanBeNull]
        public string AccessToken { get; }
        public GetUserCredentialsStatus Status { get; }
        public bool IsSuccessful => Status == GetUserCredentialsStatus.Successful;

        private GetUserCredentialsResult(
            [CanBeNull] string accessToken,
            GetUserCredentialsStatus status)
        {
            AccessToken = accessToken;
            Status = status;
        }

        [NotNull]
        [Pure]
        public static GetUserCredentialsResult CreateSuccessful(
            [CanBeNull] string accessToken)
        {
            return new GetUserCredentialsResult(accessToken, GetUserCredentialsStatus.Successful);
        }

        [NotNull]
        [Pure]
        public static GetUserCredentialsResult CreateUnsuccessful(
            GetUserCredentialsStatus status)
        {
            // Failures carry an empty string rather than null as the token.
            return new GetUserCredentialsResult(string.Empty, status);
        }
    }
}
