// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
using System;

namespace GoogleAnalyticsTracker.Core
{
    public class AnalyticsSession
    {
        private readonly Random _random = new Random();

        /// <summary>
        /// A random number, sent as "z" so that no cache answers a repeated hit.
        /// </summary>
        public string GenerateCacheBuster()
        {
            lock (_random)
            {
                return _random.Next(100000000, int.MaxValue).ToString();
            }
        }
    }

    public class TrackingResult
    {
        public bool Success { get; set; }
    }
}
