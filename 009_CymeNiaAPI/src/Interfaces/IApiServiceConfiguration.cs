using System;

namespace CymeNia.API.Interfaces
{
    /// <summary>
    /// Configuration for API service.
    /// </summary>
    public interface IApiServiceConfiguration
    {
        /// <summary>
        /// Gets URI of API service.
        /// </summary>
        /// <value>URI of API service.</value>
        Uri ApiServiceUri { get; }

        /// <summary>
        /// When true, each request carries the time-based security header.
        /// </summary>
        bool ShouldSendApiSecurityAccessToken { get; }
    }
}
