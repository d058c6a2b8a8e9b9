/*
 * Checks that UpdateInformationFileManager records the version an application is updated from,
 * together with a UTC start time, reads it back and deletes it. TemporaryCommonApplicationData
 * moves the common application data folder to a temporary one. The test creates
 * CymeNia/App/updates there before any call on the manager that receives this environment.
 */
using System;
using System.IO;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Deployment;
using CymeNia.Deployment.AdvancedInstaller;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Deployment
{
    public class UpdateInformationFileManagerTests
    {
        /// <summary>
        /// The common application data folder moved to a temporary one.
        /// </summary>
        private sealed class TemporaryCommonApplicationData : EnvironmentInfoService, IEnvironmentInfoService
        {
            public TemporaryCommonApplicationData() : base(new RegistryEditor())
            {
            }

            /// <summary>
            /// This property hides the base class's one. Because the class lists
            /// IEnvironmentInfoService again, calls made through that interface reach this
            /// temporary folder.
            /// </summary>
            public string CommonApplicationDataDirectory { get; } = TestEnvironment.CreateTemporaryFolder();
        }

        [Fact]
        public void RecordsReadsAndDeletesTheUpdatedFromVersion()
        {
            var environment = new TemporaryCommonApplicationData();
            Directory.CreateDirectory(Path.Combine(environment.CommonApplicationDataDirectory, "CymeNia", "App", "updates"));
            IUpdateInformationFileManager manager = new UpdateInformationFileManager(environment, new FileManager());
            // With no file written, the returned information is an empty object rather than null.
            Assert.True(manager.GetApplicationUpdateInformation("App").IsEmpty);

            var before = DateTime.UtcNow;
            manager.CreateUpdateInformationFile("App", new Version(1, 2, 0, 36));
            var information = manager.GetApplicationUpdateInformation("App");

            Assert.Equal(new Version(1, 2, 0, 36), information.PreviousVersion);
            Assert.InRange(information.StartDateTime, before, DateTime.UtcNow);
            Assert.False(information.IsEmpty);

            manager.DeleteUpdateInformationFile("App");
            // A second delete, with nothing left to delete, is expected not to throw.
            manager.DeleteUpdateInformationFile("App");
            Assert.True(manager.GetApplicationUpdateInformation("App").IsEmpty);
        }
    }
}
