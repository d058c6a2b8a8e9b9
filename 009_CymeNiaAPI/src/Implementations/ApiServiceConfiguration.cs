using System;
using CymeNia.API.Interfaces;
using CymeNia.Common.Annotations;

namespace CymeNia.API.Implementations
{
    /// <summary>
    /// Api service client configuration.
    /// </summary>
    [UsedImplicitly]
    public class ApiServiceConfiguration : IApiServiceConfiguration
    {
        /// <summary>
        /// Gets URI of API service.
        /// </summary>
        /// <value>URI of API service.</value>
        public Uri ApiServiceUri => API.Properties.Settings.Default.ApiServiceUri;

        /// <summary>
        /// Read from application-scoped settings, so the value is fixed by configuration and
        /// defaults to false.
        /// </summary>
        public bool ShouldSendApiSecurityAccessToken
            => API.Properties.Settings.Default.ShouldSendApiSecurityAccessToken;
    }
}
