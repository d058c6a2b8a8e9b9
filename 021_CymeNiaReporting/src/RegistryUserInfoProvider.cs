/*
 * Turns the user record held in the shared credentials storage into a user name and a set of
 * claims, reading the storage again on every call instead of caching. Each claim set starts with
 * the user id. Each optional part of the record (type, building, management company, unit,
 * occupancy) then adds an id claim when it is present, plus a name claim when its name is
 * non-empty. Without a stored record, the name is empty and the claim list is empty; the email is
 * always empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Claims;
using CymeNia.Common.Annotations;
using CymeNia.Reporting.Interfaces;
using CymeNia.SharedCredentials;

namespace CymeNia.Reporting
{
    /// <summary>
    /// Provides user info from the Windows registry.
    /// </summary>
    [UsedImplicitly]
    public class RegistryUserInfoProvider : IUserInfoProvider
    {
        private readonly ICymeNiaSharedCredentialsStorage _sharedCredentialsStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryUserInfoProvider"/> class.
        /// </summary>
        /// <param name="sharedCredentialsStorage">Shared credentials storage.</param>
        public RegistryUserInfoProvider(ICymeNiaSharedCredentialsStorage sharedCredentialsStorage)
        {
            _sharedCredentialsStorage = sharedCredentialsStorage;
        }

        #region IUserInfoProvider implementation

        /// <inheritdoc />
        public string Username => GetUserName();

        /// <inheritdoc />
        public string Email => string.Empty;

        /// <inheritdoc />
        public event EventHandler UserInfoChanged;

        /// <inheritdoc />
        public IReadOnlyCollection<Claim> GetClaims()
        {
            // A missing user record yields a new empty list, not null, so callers can enumerate
            // the result without checking.
            if (!_sharedCredentialsStorage.TryGetUserInfo(out var userInfo))
            {
                return new List<Claim>();
            }

            // The user id claim is the only one added unconditionally once a record exists.
            var claims = new List<Claim>
            {
                new Claim("user_id", userInfo.Id.ToString(CultureInfo.InvariantCulture))
            };

            // For example, a type with id 7 and an empty name adds only user_type_id "7", while a
            // null type adds neither claim.
            if (userInfo.TypeInfo != null)
            {
                // Invariant culture makes the id text independent of the current culture's number
                // formatting.
                claims.Add(new Claim("user_type_id", userInfo.TypeInfo.Id.ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(userInfo.TypeInfo.Name))
                {
                    claims.Add(new Claim("user_type_name", userInfo.TypeInfo.Name));
                }
            }

            if (userInfo.BuildingInfo != null)
            {
                claims.Add(new Claim("building_id", userInfo.BuildingInfo.Id.ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(userInfo.BuildingInfo.Name))
                {
                    claims.Add(new Claim("building_name", userInfo.BuildingInfo.Name));
                }
            }

            if (userInfo.ManagementCompanyInfo != null)
            {
                claims.Add(new Claim("management_company_id", userInfo.ManagementCompanyInfo.Id.ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(userInfo.ManagementCompanyInfo.Name))
                {
                    claims.Add(new Claim("management_company_name", userInfo.ManagementCompanyInfo.Name));
                }
            }

            if (userInfo.UnitInfo != null)
            {
                claims.Add(new Claim("unit_id", userInfo.UnitInfo.Id.ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(userInfo.UnitInfo.Name))
                {
                    claims.Add(new Claim("unit_name", userInfo.UnitInfo.Name));
                }
            }

            if (userInfo.OccupancyInfo != null)
            {
                claims.Add(new Claim("occupancy_id", userInfo.OccupancyInfo.Id.ToString(CultureInfo.InvariantCulture)));
                if (!string.IsNullOrEmpty(userInfo.OccupancyInfo.Name))
                {
                    claims.Add(new Claim("occupancy_name", userInfo.OccupancyInfo.Name));
                }
            }

            // Claims come out in a fixed order: user, type, building, management company, unit,
            // occupancy, with each id before its name.
            return claims;
        }

        #endregion

        /// <summary>
        /// Gets user name.
        /// </summary>
        /// <returns>User name. Empty if not found.</returns>
        private string GetUserName()
        {
            // Like GetClaims, this reads the storage on each call, so Username follows the stored
            // record as soon as it changes.
            if (!_sharedCredentialsStorage.TryGetUserInfo(out var userInfo))
            {
                return string.Empty;
            }

            return userInfo.Username;
        }
    }
}
