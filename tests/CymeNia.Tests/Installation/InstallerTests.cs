/*
 * Checks that Installer joins the given steps into one command line for the installation utility
 * and hands it to the launcher. Installed is raised only after the launcher reports the exit. The
 * theory maps exit code 0 to success, -2 to no internet connection and 7 to failure.
 */
using CymeNia.Installation;
using CymeNia.Installation.Configuration;
using CymeNia.Installation.Steps;
using Xunit;

namespace CymeNia.Tests.Installation
{
    public class InstallerTests
    {
        [Theory]
        [InlineData(0, InstallationStatus.Succeeded)]
        [InlineData(-2, InstallationStatus.NoInternetConnection)]
        [InlineData(7, InstallationStatus.Failed)]
        public void StartsUtilityWithStepsAndReportsItsExitStatus(int exitCode, InstallationStatus expectedStatus)
        {
            // The driver step reads both download URLs from these settings and puts them in the
            // command line, x86 first.
            ApplicationSettings.Set(typeof(ThirdPartyInstallerConfiguration), "EpsonReceiptPrinterDriverX86Url", "http://127.0.0.1/files/epson86.exe");
            ApplicationSettings.Set(typeof(ThirdPartyInstallerConfiguration), "EpsonReceiptPrinterDriverX64Url", "http://127.0.0.1/files/epson64.exe");
            var launcher = new SetupLauncher();
            var installer = new Installer(launcher);
            InstallationStatus? status = null;
            installer.Installed += (sender, args) => status = args.InstallationStatus;

            Assert.True(installer.StartInstallation(new StopWindowsServiceStep("Spooler"), new InstallEpsonReceiptPrinterDriverStep(), new StartWindowsServiceStep("Spooler")));

            Assert.Equal(new[]
            {
                @"InstallationUtility\CymeNia.Installation.Utility.exe stop-windows-service Spooler install-epsonreceiptprinterdriver " +
                "http://127.0.0.1/files/epson86.exe http://127.0.0.1/files/epson64.exe start-windows-service Spooler"
            }, launcher.Calls);
            // Starting only launches the utility, so no status exists until the exit is reported.
            Assert.Null(status);

            // Simulates the utility's exit, which is what triggers Installed with the mapped
            // status.
            launcher.OnExited(exitCode);

            Assert.Equal(expectedStatus, status);
        }
    }
}
