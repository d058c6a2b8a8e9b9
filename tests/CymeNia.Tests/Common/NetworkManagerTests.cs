/*
 * Runs NetworkManager against a local test server that serves one file. Availability is checked
 * twice, the file is deleted, and it is checked a third time. AvailabilityChanged is expected to
 * fire only when the answer differs from the previous one, so the three checks give exactly two
 * events: true, then false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CymeNia.Common.InternetUtilities;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class NetworkManagerTests
    {
        [Fact]
        public async Task ReportsAvailabilityAndItsChanges()
        {
            using (var server = TestEnvironment.StartServer())
            {
                Directory.CreateDirectory(Path.Combine(server.DataFolder, "files"));
                File.WriteAllText(Path.Combine(server.DataFolder, "files", "ping"), "pong");
                var site = new Uri(server.BaseUri, "files/ping");
                var changes = new List<bool>();
                // LoopbackNetworkManagerSettings is given the served file's address. Deleting that
                // file is what turns the third check to false.
                var networkManager = new NetworkManager(new WebSiteAvailabilityChecker(), new IpAddressAvailabilityChecker(), new LoopbackNetworkManagerSettings(site));
                networkManager.AvailabilityChanged += (sender, args) => changes.Add(args.IsAvailable);

                Assert.True(await networkManager.CheckForInternetAvailabilityAsync());
                Assert.True(await networkManager.CheckForInternetAvailabilityAsync());
                File.Delete(Path.Combine(server.DataFolder, "files", "ping"));
                Assert.False(await networkManager.CheckForInternetAvailabilityAsync());

                Assert.Equal(new[] { true, false }, changes);
            }
        }
    }
}
