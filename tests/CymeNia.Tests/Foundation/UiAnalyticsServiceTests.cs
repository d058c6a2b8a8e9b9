/*
 * Checks that the UI analytics service sends page views and events to a collect endpoint on the
 * local test server. Each hit must carry the device id, the user id and custom dimensions built
 * from the user info in the shared credentials. The constructor redirects the tracker's beacon URL
 * and sets the tracking settings. The test then stores a device id and user info, builds the
 * service with no API client, and calls Initialize before tracking. WaitForHits polls the server
 * until the expected number of hits arrive, then decodes each form-encoded body into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CymeNia.Analytics.GoogleAnalytics;
using CymeNia.Analytics.GoogleAnalytics.Configuration;
using CymeNia.CAUS.DeviceIdentification.DeviceRegistration;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.SharedCredentials;
using CymeNia.SharedCredentials.DeviceUserInfo;
using CymeNia.Tests.Installation;
using CymeNia.Tests.Support;
using CymeNia.UniversalInstaller.Foundation.Analytics;
using GoogleAnalyticsTracker.Simple;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Foundation
{
    public class UiAnalyticsServiceTests : IDisposable
    {
        private const string SharedKey = @"SOFTWARE\CymeNia";

        private readonly StandInServer _server = TestEnvironment.StartServer();
        private readonly RegistryEditor _registryEditor = new RegistryEditor();

        public UiAnalyticsServiceTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            // BeaconUrl is static, so from here on every tracker in the process posts to this
            // server.
            SimpleTracker.BeaconUrl = new Uri(_server.BaseUri, "collect").ToString();
            ApplicationSettings.Set(typeof(GoogleAnalyticsService), "TrackingId", "UA-1234-5");
            ApplicationSettings.Set(typeof(GoogleAnalyticsService), "TrackingDomain", "installer.cymenia.example");
        }

        public void Dispose()
        {
            _server.Dispose();
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
        }

        [Fact]
        public void PageViewsAndActionsCarryTheDeviceAndTheUsersDimensions()
        {
            // This clears anything earlier tests left in the shared credentials before the device
            // and user are stored.
            _registryEditor.DeleteRegistryKey(SharedKey, RegistryHive.CurrentUser);
            var storage = new CymeNiaSharedCredentialsStorage(_registryEditor, new NewtonsoftJsonSerializer());
            storage.StoreDeviceId("device-17");
            storage.StoreUserInfo(new UserInfo
            {
                Id = 42, Username = "anna", BuildingInfo = new BuildingInfo { Id = 7, Name = "Harbour View" },
                UnitInfo = new UnitInfo { Id = 12, Name = "12B" }, OccupancyInfo = new OccupancyInfo { Id = 3, Name = "Lee family" },
                TypeInfo = new UserTypeInfo { Id = 2, Name = "" }
            });
            var environment = new EnvironmentInfoService(_registryEditor);
            var configuration = new FoundationConfiguration();
            // The product API is not asked: the device is registered already.
            var analytics = new UiAnalyticsService(new GoogleAnalyticsService(new GoogleAnalyticsConfiguration(), environment), configuration,
                new DeviceRegistrationService(storage, null, environment, null), storage);
            analytics.Initialize();

            analytics.TrackView("/applications", "Applications");
            // The Cancel action is tracked while analytics is off, so only two hits reach the
            // server.
            configuration.IsAnalyticsEnabled = false;
            analytics.TrackAction("Installation", "Cancel", "/applications", "Applications");
            configuration.IsAnalyticsEnabled = true;
            analytics.TrackAction("Installation", "Install", "/applications", "Applications", "Connector", 2);

            var hits = WaitForHits(2);
            // In the hit, t is the hit type, dt the page title and dl the page path. For events,
            // ec, ea, el and ev are category, action, label and value.
            Assert.Equal(new[] { ("pageview", "Applications", "/applications") }, hits.Take(1).Select(hit => (hit["t"], hit["dt"], hit["dl"])));
            Assert.Equal(new[] { ("event", "Installation", "Install", "Connector", "2") }, hits.Skip(1).Select(hit => (hit["t"], hit["ec"], hit["ea"], hit["el"], hit["ev"])));
            // Each dimension reads "Name (Id)", for example "12B (12)". cid is the stored device
            // id and uid the user id.
            Assert.All(hits, hit => Assert.Equal(("device-17", "42", "Harbour View (7)", "anna (42)", "12B (12)", "Lee family (3)"),
                (hit["cid"], hit["uid"], hit["cd6"], hit["cd7"], hit["cd8"], hit["cd9"])));
            Assert.All(hits, hit => Assert.False(hit.ContainsKey("cd10")));
        }

        private List<Dictionary<string, string>> WaitForHits(int count)
        {
            var watch = Stopwatch.StartNew();
            // Hits are sent in the background, so this polls every 20 ms for up to ten seconds. On
            // timeout it returns whatever arrived, and the checks then fail.
            while (_server.ReceivedOn("/collect").Count < count && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }

            // Bodies are form-encoded: '+' becomes a space before percent-decoding.
            return _server.ReceivedOn("/collect").Select(hit => hit.BodyText.Split('&').Select(pair => pair.Split('='))
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')))).ToList();
        }
    }
}
