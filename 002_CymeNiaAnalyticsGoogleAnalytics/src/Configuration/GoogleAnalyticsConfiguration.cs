using CymeNia.Analytics.GoogleAnalytics.Properties;
using CymeNia.Common.Annotations;

namespace CymeNia.Analytics.GoogleAnalytics.Configuration
{
    /// <summary>
    /// Google Analytics configuration
    /// </summary>
    [UsedImplicitly]
    public class GoogleAnalyticsConfiguration : IGoogleAnalyticsConfiguration
    {
        /// <summary>
        /// Gets the tracking ID of the recorder (for instance <c>UA-xxxxxx-y</c>).
        /// </summary>
        public string TrackingId
        {
            // Read from the settings on every access rather than cached, though the service reads
            // it only once, when the tracker is built.
            get { return Settings.Default.TrackingId; }
        }

        /// <summary>
        /// Gets the domain of the tracker.
        /// </summary>
        public string TrackingDomain
        {
            get { return Settings.Default.TrackingDomain; }
        }
    }
}
