// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
using GoogleAnalyticsTracker.Core.Interface;

namespace GoogleAnalyticsTracker.Simple
{
    public class SimpleTrackerEnvironment : ITrackerEnvironment
    {
        public SimpleTrackerEnvironment(string hostname, string osPlatform, string osVersion, string osVersionString)
        {
            Hostname = hostname;
            OsPlatform = osPlatform;
            OsVersion = osVersion;
            OsVersionString = osVersionString;
        }

        public string Hostname { get; }

        public string OsPlatform { get; }

        public string OsVersion { get; }

        public string OsVersionString { get; }
    }
}
