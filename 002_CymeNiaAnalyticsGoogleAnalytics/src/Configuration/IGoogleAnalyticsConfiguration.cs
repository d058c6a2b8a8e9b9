namespace CymeNia.Analytics.GoogleAnalytics.Configuration
{
    /// <summary>
    /// Google Analytics configuration
    /// </summary>
    public interface IGoogleAnalyticsConfiguration
    {
        /// <summary>
        /// Gets the tracking ID of the recorder (for instance <c>UA-xxxxxx-y</c>).
        /// </summary>
        string TrackingId { get; }

        /// <summary>
        /// Gets the domain of the tracker.
        /// </summary>
        string TrackingDomain { get; }
    }
}
