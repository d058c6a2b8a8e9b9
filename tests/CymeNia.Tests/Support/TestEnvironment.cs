using System;
using System.IO;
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
        }

        /// <summary>
        /// Touch before the first registry access so that Mono keeps its registry in a temporary
        /// folder.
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

        public static StandInServer StartServer()
        {
            var server = new StandInServer(CreateTemporaryFolder());
            server.Start();
            return server;
        }
    }
}
