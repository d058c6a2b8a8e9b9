using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CymeNia.Common.Configuration;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Hashing;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.Serializers;
using CymeNia.MantisBT;
using CymeNia.Tests.Installation;
using ServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CymeNia.Tests.Support
{
    /// <summary>
    /// What the tests share: a temporary folder, Mono's registry moved into one, and the server
    /// stand-in on a free loopback port.
    /// </summary>
    public static class TestEnvironment
    {
        static TestEnvironment()
        {
            // Mono keeps the machine hive there; the user hive stays under the home folder, so
            // tests delete the user keys they write.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", CreateTemporaryFolder());
            // Common's AppDataDirectory setting lies under it.
            Environment.SetEnvironmentVariable("LOCALAPPDATA", CreateTemporaryFolder());
        }

        /// <summary>
        /// Touch before the first registry or app-data access so that Mono keeps its registry, and
        /// Common its app-data folder, in temporary folders.
        /// </summary>
        public static void UseTemporaryRegistry()
        {
        }

        public static string CreateTemporaryFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "cymenia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The download manager as a program builds it, with the network checked against the
        /// stand-in instead of public sites.
        /// </summary>
        public static FileDownloadManager CreateFileDownloadManager(StandInServer server)
        {
            var fileManager = new FileManager();
            var networkManager = new NetworkManager(new WebSiteAvailabilityChecker(), new IpAddressAvailabilityChecker(), new LoopbackNetworkManagerSettings(server.BaseUri));
            var downloadCache = new AppDataFolderDownloadCache(fileManager, new Sha256HashAlgorithm(), new CommonConfigManager(), new NewtonsoftJsonSerializer());

            return new FileDownloadManager(new DownloadOperationFactory(downloadCache, fileManager, new HttpDownloadWebClient(), networkManager), networkManager);
        }

        public static StandInServer StartServer()
        {
            var server = new StandInServer(CreateTemporaryFolder());
            server.Start();
            return server;
        }

        /// <summary>
        /// Points 020's settings at MantisBT on the stand-in, with the reports' project 7; returns
        /// the file where the stand-in keeps the issues.
        /// </summary>
        public static string UseMantisBT(StandInServer server)
        {
            var folder = Directory.CreateDirectory(Path.Combine(server.DataFolder, "MantisBT")).FullName;
            File.WriteAllText(Path.Combine(folder, "Projects.json"), @"[{""id"": 7, ""name"": ""Universal Installer""}]");
            ApplicationSettings.Set(typeof(MantisBTClient), "ApiServiceUrl", new Uri(server.BaseUri, "api/rest/").ToString());
            ApplicationSettings.Set(typeof(MantisBTClient), "ProjectId", 7);
            return Path.Combine(folder, "Issues.json");
        }
    }

    /// <summary>
    /// Network availability checked against the given loopback site only.
    /// </summary>
    public sealed class LoopbackNetworkManagerSettings : INetworkManagerSettings
    {
        public LoopbackNetworkManagerSettings(Uri site)
        {
            AvailabilityCheckSites = new[] { site };
        }

        public IReadOnlyCollection<Uri> AvailabilityCheckSites { get; }

        public IReadOnlyCollection<IPAddress> AvailabilityCheckIpAddresses { get; } = new IPAddress[0];
    }
}
