/*
 * Supplies the Sentry client settings by reading each value directly from the application-scoped
 * generated Settings, where IsEnabled defaults to true.
 */
using CymeNia.Common.Annotations;

namespace CymeNia.Sentry.Configuration {
    [UsedImplicitly]
    public class SentryClientConfiguration : ISentryClientConfiguration {
        public bool IsEnabled {
            get { return Properties.Settings.Default.IsEnabled; }
        }

        public string SentryDsn {
            get { return Properties.Settings.Default.SentryDsn; }
        }
    }
}
