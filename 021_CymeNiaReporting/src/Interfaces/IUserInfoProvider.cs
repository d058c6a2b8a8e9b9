/*
 * Exposes the current user's name, email and claims, and raises an event when they change.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace CymeNia.Reporting.Interfaces
{
    public interface IUserInfoProvider
    {
        string Username { get; }

        string Email { get; }

        event EventHandler UserInfoChanged;

        IReadOnlyCollection<Claim> GetClaims();
    }
}
