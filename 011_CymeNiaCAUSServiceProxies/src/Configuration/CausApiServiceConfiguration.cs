/*
 * Implements ICausApiServiceConfiguration by reading each subscription key and resource path from
 * the application's default Settings on every property access, with no caching; CausApiService
 * picks one key and one path per ApiResource value.
 */
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.Configuration
{
    [UsedImplicitly]
    public class CausApiServiceConfiguration : ICausApiServiceConfiguration
    {
        public string ApplicationsSubscriptionKey => Properties.Settings.Default.ApplicationsSubscriptionKey;
        public string DevicesSubscriptionKey => Properties.Settings.Default.DevicesSubscriptionKey;
        public string ModulesSubscriptionKey => Properties.Settings.Default.ModulesSubscriptionKey;
        public string DevicesResourcePath => Properties.Settings.Default.DevicesResourcePath;
        public string ApplicationsResourcePath => Properties.Settings.Default.ApplicationsResourcePath;
        public string ModulesResourcePath => Properties.Settings.Default.ModulesResourcePath;
    }
}
