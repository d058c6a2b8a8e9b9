// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
namespace GoogleAnalyticsTracker.Core.Interface
{
    /// <summary>
    /// Describes the machine the hits come from (sent in the User-Agent).
    /// </summary>
    public interface ITrackerEnvironment
    {
        string Hostname { get; }

        string OsPlatform { get; }

        string OsVersion { get; }

        string OsVersionString { get; }
    }
}
