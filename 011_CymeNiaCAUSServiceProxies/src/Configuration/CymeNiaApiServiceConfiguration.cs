/*
 * Exposes the API and auth service addresses, the client credentials and two subscription keys,
 * reading each from the application settings whenever the property is read.
 */
using System;
using CymeNia.CAUS.ServiceProxies.Properties;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.Configuration
{
    [UsedImplicitly]
    public class CymeNiaApiServiceConfiguration : ICymeNiaApiServiceConfiguration
    {

        /// <summary>
        /// A new Uri is built on every read, so a malformed URL setting throws when the property is
        /// accessed, not when the class is created.
        /// </summary>
        public Uri ApiServiceUri => new Uri(Settings.Default.ApiServiceUrl);
        public Uri AuthServiceUri => new Uri(Settings.Default.AuthServiceUrl);
        public string ClientId => Settings.Default.ClientId;
        public string ClientSecret => Settings.Default.ClientSecret;
        public string ApplicationsSubscriptionKey => Settings.Default.ApplicationsSubscriptionKey;
        public string DevicesSubscriptionKey => Settings.Default.DevicesSubscriptionKey;
    }
}
