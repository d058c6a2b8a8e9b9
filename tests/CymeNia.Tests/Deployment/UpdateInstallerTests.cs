/*
 * Checks the two IUpdateInstaller implementations against an UpdaterDeployment, judging both by
 * the command lines updater.exe logs. UpdateInstaller is expected to start updater.exe through a
 * copy of the utility executable, placed in the downloads folder and named after the product. It
 * then marks that copy for deletion after a reboot. DefaultUpdateInstaller is expected to start
 * updater.exe directly with the given switches.
 */
using System.IO;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Deployment.AdvancedInstaller.Updater;
using CymeNia.Deployment.Updater;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Deployment
{
    public class UpdateInstallerTests
    {
        /// <summary>
        /// Deleting a file at the next reboot needs Windows; the rest is the real file manager.
        /// </summary>
        private sealed class RebootlessFileManager : FileManager, IFileManager
        {
            /// <summary>
            /// Holds the path passed to MarkFileForDeletionAfterReboot, so the test can compare it
            /// with the copy left in the downloads folder.
            /// </summary>
            public string MarkedForDeletion { get; private set; }

            /// <summary>
            /// This re-implements the interface method explicitly: calls made through IFileManager
            /// land here, while every other member still comes from FileManager.
            /// </summary>
            void IFileManager.MarkFileForDeletionAfterReboot(string path) => MarkedForDeletion = path;
        }

        /// <summary>
        /// The application runs from a folder that holds the update installation utility.
        /// </summary>
        private sealed class InstalledApplication : EnvironmentInfoService, IEnvironmentInfoService
        {
            public InstalledApplication(string folder) : base(new RegistryEditor())
            {
                // The executable path is placed in the deployment folder, so the
                // UpdateInstallationUtility folder the test creates there sits beside it.
                ApplicationPath = Path.Combine(folder, "CymeNia.UniversalInstaller.UI.exe");
            }

            public string ApplicationPath { get; }
        }

        [Fact]
        public void UpdateInstallerStartsTheUpdaterThroughACopyOfTheUtility()
        {
            using (var deployment = new UpdaterDeployment())
            {
                var utilityFolder = Directory.CreateDirectory(Path.Combine(deployment.Folder, "UpdateInstallationUtility")).FullName;
                // The utility executable is copied from the test output folder into the utility
                // folder before the installer runs.
                File.Copy(Path.Combine(UpdaterDeployment.OutputFolder, "CymeNia.Deployment.Updater.Utility.exe"), Path.Combine(utilityFolder, "CymeNia.Deployment.Updater.Utility.exe"));
                Directory.CreateDirectory(deployment.DownloadsFolder);
                var fileManager = new RebootlessFileManager();
                IUpdateInstaller installer = new UpdateInstaller(new Launcher(), fileManager, new InstalledApplication(deployment.Folder));

                Assert.True(installer.StartUpdateInstallation(deployment.DownloadsFolder, "Universal Installer", @"SOFTWARE\CymeNia\Universal Installer", deployment.UpdaterPath, "/silentall -reducedgui"));

                Assert.Equal(new[] { "/silentall -reducedgui" }, deployment.UpdaterCalls(1));
                // Exactly one file matching Universal Installer.*.exe must exist: the product
                // name, some middle part, then .exe. Assert.Single returns that path for the next
                // check.
                var copy = Assert.Single(Directory.GetFiles(deployment.DownloadsFolder, "Universal Installer.*.exe"));
                Assert.Equal(copy, fileManager.MarkedForDeletion);
            }
        }

        [Fact]
        public void DefaultUpdateInstallerStartsTheUpdater()
        {
            using (var deployment = new UpdaterDeployment())
            {
                IUpdateInstaller installer = new DefaultUpdateInstaller(new Launcher());

                Assert.True(installer.StartUpdateInstallation(deployment.DownloadsFolder, "Universal Installer", @"SOFTWARE\CymeNia\Universal Installer", deployment.UpdaterPath, "/silentcritical -reducedgui"));

                Assert.Equal(new[] { "/silentcritical -reducedgui" }, deployment.UpdaterCalls(1));
            }
        }
    }
}
