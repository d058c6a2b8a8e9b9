// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using GoogleAnalyticsTracker.Core;
using GoogleAnalyticsTracker.Core.Interface;
using GoogleAnalyticsTracker.Core.TrackerParameters;
using GoogleAnalyticsTracker.Core.TrackerParameters.Interface;

namespace GoogleAnalyticsTracker.Simple
{
    /// <summary>
    /// Posts each hit to the collector as a Measurement Protocol form: v=1, tid (the tracking
    /// account), dh (the tracking domain) and every non-null [Beacon] value of the hit.
    /// </summary>
    public class SimpleTracker
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _trackingAccount;
        private readonly string _trackingDomain;
        private readonly ITrackerEnvironment _trackerEnvironment;

        public SimpleTracker(string trackingAccount, string trackingDomain, ITrackerEnvironment trackerEnvironment)
        {
            _trackingAccount = trackingAccount;
            _trackingDomain = trackingDomain;
            _trackerEnvironment = trackerEnvironment;
            AnalyticsSession = new AnalyticsSession();
        }

        /// <summary>
        /// The collector every tracker sends to.
        /// </summary>
        public static string BeaconUrl { get; set; } = "https://collector.example/collect";

        public AnalyticsSession AnalyticsSession { get; }

        public async Task<TrackingResult> TrackAsync(IGeneralParameters parameters)
        {
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v", "1"),
                new KeyValuePair<string, string>("tid", _trackingAccount),
                new KeyValuePair<string, string>("dh", _trackingDomain)
            };
            values.AddRange(parameters.GetType().GetProperties()
                .Select(property => (Beacon: property.GetCustomAttribute<BeaconAttribute>(), Value: property.GetValue(parameters)))
                .Where(beacon => beacon.Beacon != null && beacon.Value != null)
                .Select(beacon => new KeyValuePair<string, string>(beacon.Beacon.Name, beacon.Value.ToString())));

            var request = new HttpRequestMessage(HttpMethod.Post, BeaconUrl) { Content = new FormUrlEncodedContent(values) };
            request.Headers.TryAddWithoutValidation("User-Agent",
                $"GoogleAnalyticsTracker/5.0 ({_trackerEnvironment.OsPlatform}; {_trackerEnvironment.OsVersionString}; {_trackerEnvironment.Hostname})");
            try
            {
                using (var response = await Client.SendAsync(request))
                {
                    return new TrackingResult { Success = response.IsSuccessStatusCode };
                }
            }
            catch (HttpRequestException)
            {
                return new TrackingResult { Success = false };
            }
        }
    }
}
