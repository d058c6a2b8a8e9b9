/*
 * Event hit that also carries custom dimensions, so TrackActionAsync and ApplySessionParameters
 * can handle it through ISessionParameters in the same way as a page view; each property's Beacon
 * name gives the key its value is sent under.
 */
using GoogleAnalyticsTracker.Core.TrackerParameters;

namespace CymeNia.Analytics.GoogleAnalytics.TrackedParameters
{
    internal sealed class EventTrackingWithCustomDimensions : EventTracking, ISessionParameters
    {
        /// <summary>
        /// cd1 through cd12 line up with the numbers 1 to 12 in SetCustomDimensionValue; a mapping
        /// to any other number throws ArgumentOutOfRangeException instead.
        /// </summary>
        [Beacon("cd1")]
        public string CustomDimension1 { get; set; }

        [Beacon("cd2")]
        public string CustomDimension2 { get; set; }

        [Beacon("cd3")]
        public string CustomDimension3 { get; set; }

        [Beacon("cd4")]
        public string CustomDimension4 { get; set; }

        [Beacon("cd5")]
        public string CustomDimension5 { get; set; }

        [Beacon("cd6")]
        public string CustomDimension6 { get; set; }

        [Beacon("cd7")]
        public string CustomDimension7 { get; set; }

        [Beacon("cd8")]
        public string CustomDimension8 { get; set; }

        [Beacon("cd9")]
        public string CustomDimension9 { get; set; }

        [Beacon("cd10")]
        public string CustomDimension10 { get; set; }

        [Beacon("cd11")]
        public string CustomDimension11 { get; set; }

        [Beacon("cd12")]
        public string CustomDimension12 { get; set; }
    }
}
