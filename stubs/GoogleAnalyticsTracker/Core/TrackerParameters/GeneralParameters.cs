// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
using GoogleAnalyticsTracker.Core.TrackerParameters.Interface;

namespace GoogleAnalyticsTracker.Core.TrackerParameters
{
    /// <summary>
    /// The values every hit carries; a value left null is not sent.
    /// </summary>
    public abstract class GeneralParameters : IGeneralParameters, IHitParameters, IUserParameters, ISystemInfoParameters,
        IContentInformationParameters, ISessionParameters, ITrafficSourcesParameters
    {
        [Beacon("t")]
        public abstract string HitType { get; }

        [Beacon("z")]
        public string CacheBuster { get; set; }

        [Beacon("cid")]
        public string ClientId { get; set; }

        [Beacon("uid")]
        public string UserId { get; set; }

        [Beacon("ul")]
        public string UserLanguage { get; set; }

        [Beacon("dl")]
        public string DocumentLocationUrl { get; set; }

        [Beacon("dt")]
        public string DocumentTitle { get; set; }
    }

    public class PageView : GeneralParameters
    {
        public override string HitType => "pageview";
    }

    public class EventTracking : GeneralParameters
    {
        public override string HitType => "event";

        [Beacon("ec")]
        public string Category { get; set; }

        [Beacon("ea")]
        public string Action { get; set; }

        [Beacon("el")]
        public string Label { get; set; }

        [Beacon("ev")]
        public long? Value { get; set; }
    }
}
