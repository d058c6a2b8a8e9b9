using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CymeNia.Analytics;
using CymeNia.Analytics.GoogleAnalytics;
using CymeNia.Analytics.GoogleAnalytics.Configuration;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using GoogleAnalyticsTracker.Simple;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Analytics
{
    public class AnalyticsTests : IDisposable
    {
        private readonly StandInServer _server = TestEnvironment.StartServer();

        public AnalyticsTests()
        {
            // BeaconUrl is static, so each test's constructor points it at the server that test
            // just started.
            SimpleTracker.BeaconUrl = new Uri(_server.BaseUri, "collect").ToString();
            ApplicationSettings.Set(typeof(GoogleAnalyticsService), "TrackingId", "UA-1234-5");
            ApplicationSettings.Set(typeof(GoogleAnalyticsService), "TrackingDomain", "installer.cymenia.example");
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ViewsAndActionsReachTheCollectorInOrderWithCustomDimensions()
        {
            var analytics = CreateGoogleAnalyticsService();
            analytics.ConfigureSession("device-17", "42", new Dictionary<string, string> { { "Building", "Harbour View (7)" }, { "User", "anna (42)" } });
            var buffering = new BufferingAnalyticsService(analytics);

            buffering.TrackView("/applications", "Applications");
            buffering.TrackAction("Installation", "Install", "/applications", "Applications", "Connector", 2);
            // This action has no label, value or page. The hit is expected to carry ev "0" and no
            // dt at all.
            buffering.TrackAction("Installation", "Close");

            // WaitForHits polls for the hits rather than reading them at once, so the test does
            // not depend on when the buffered hits are sent.
            var hits = WaitForHits(3);
            Assert.Equal(new[] { "pageview", "event", "event" }, hits.Select(hit => hit["t"]));
            Assert.Equal(("Applications", "/applications"), (hits[0]["dt"], hits[0]["dl"]));
            Assert.Equal(("Installation", "Install", "Connector", "2", "Applications"), (hits[1]["ec"], hits[1]["ea"], hits[1]["el"], hits[1]["ev"], hits[1]["dt"]));
            Assert.Equal(("Close", "0"), (hits[2]["ea"], hits[2]["ev"]));
            Assert.False(hits[2].ContainsKey("dt"));
            Assert.All(hits, hit => Assert.Equal(("UA-1234-5", "device-17", "42", "Harbour View (7)", "anna (42)"),
                (hit["tid"], hit["cid"], hit["uid"], hit["cd6"], hit["cd7"])));
            // Three hits must carry three different z values, so no two hits share one.
            Assert.Equal(3, hits.Select(hit => hit["z"]).Distinct().Count());
        }

        [Fact]
        public async Task TrackingAnswersFalseWhenTheCollectorIsUnreachable()
        {
            var analytics = CreateGoogleAnalyticsService();
            analytics.ConfigureSession("device-17", null, null);
            // The server is stopped before the call, so the send fails. The service is expected to
            // answer false rather than throw.
            _server.Dispose();

            Assert.False(await analytics.TrackViewAsync("/applications", "Applications"));
        }

        private static GoogleAnalyticsService CreateGoogleAnalyticsService()
        {
            var analytics = new GoogleAnalyticsService(new GoogleAnalyticsConfiguration(), new EnvironmentInfoService(new RegistryEditor()));
            analytics.MapAdditionalParametersOnCustomDimensions(new Dictionary<string, int> { { "Building", 6 }, { "User", 7 } });
            return analytics;
        }

        private List<Dictionary<string, string>> WaitForHits(int count)
        {
            var watch = Stopwatch.StartNew();
            // The loop polls every 20 ms for up to 10 seconds. If fewer hits arrive, it returns
            // what came, and the caller's asserts fail.
            while (_server.ReceivedOn("/collect").Count < count && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }

            // Each body is split on '&' and '=', and '+' becomes a space before unescaping, so
            // "Harbour+View" reads "Harbour View". A key repeated within one hit would make
            // ToDictionary throw.
            return _server.ReceivedOn("/collect").Select(hit => hit.BodyText.Split('&').Select(pair => pair.Split('='))
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')))).ToList();
        }
    }
}
