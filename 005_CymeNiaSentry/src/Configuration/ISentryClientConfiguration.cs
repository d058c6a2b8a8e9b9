/*
 * Exposes whether crash reporting is on and the Sentry DSN.
 */
namespace CymeNia.Sentry.Configuration {
    public interface ISentryClientConfiguration {
        bool IsEnabled { get; }
        string SentryDsn { get; }
    }
}
