/*
 * Carries the refresh token stored after a successful refresh, so subscribers can keep it for
 * later use.
 */
using System;

namespace CymeNia.API.Authentication.UserSession
{
    public class AccessTokenRefreshedEventArgs : EventArgs
    {
        public string NewRefreshToken { get; }

        public AccessTokenRefreshedEventArgs(string newRefreshToken)
        {
            NewRefreshToken = newRefreshToken;
        }
    }
}
