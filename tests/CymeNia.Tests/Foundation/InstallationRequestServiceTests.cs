/*
 * Checks how InstallationRequestService turns command-line arguments into software management page
 * requests. Each accepted argument raises SoftwareManagementPageRequested and sets a request that
 * the matching Check method reports until the matching Cancel method clears it. The constructor's
 * handler records every requested page in order, so a test can compare the whole sequence.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SoftwareManagement;
using Xunit;

namespace CymeNia.Tests.Foundation
{
    public class InstallationRequestServiceTests
    {
        private readonly IInstallationRequestService _service = new InstallationRequestService();
        private readonly List<SoftwareManagementPage> _pages = new List<SoftwareManagementPage>();

        public InstallationRequestServiceTests()
        {
            // Subscribed in the constructor so that no request made in a test is missed.
            _service.SoftwareManagementPageRequested += (sender, e) => _pages.Add(e.SoftwareManagementPage);
        }

        [Fact]
        public void CommandLineRequestsBecomePageRequestsUntilCancelled()
        {
            // The test host was started without a request.
            Assert.False(_service.CheckIfUninstallDriversPageRequested());
            // The install-drivers check returns the third party to install, or null when there is
            // no request.
            Assert.Null(_service.CheckIfInstallDriversPageRequested());

            // The argument is in uppercase yet maps to UninstallDrivers below, so matching is
            // expected to ignore case.
            Assert.True(_service.OnNewRequestReceived(new[] { "UniversalInstaller.exe", "-UNINSTALLDRIVERS" }));
            // "-signaturePad" maps to the install-drivers page with SignaturePad as its third
            // party.
            Assert.True(_service.OnNewRequestReceived(new[] { "UniversalInstaller.exe", "-signaturePad" }));
            Assert.True(_service.OnNewRequestReceived(new[] { "UniversalInstaller.exe", "-uninstallConnector" }));

            Assert.Equal(new List<SoftwareManagementPage> { SoftwareManagementPage.UninstallDrivers, SoftwareManagementPage.InstallDrivers, SoftwareManagementPage.UninstallConnector }, _pages);
            Assert.True(_service.CheckIfUninstallDriversPageRequested());
            Assert.Equal(ThirdParties.SignaturePad, _service.CheckIfInstallDriversPageRequested());
            Assert.True(_service.CheckIfUninstallConnectorPageRequested());

            // Each Cancel clears only its own request; all three are cleared and checked
            // afterwards.
            _service.CancelUninstallDriversPageRequest();
            _service.CancelInstallDriversPageRequest();
            _service.CancelUninstallConnectorPageRequest();
            Assert.False(_service.CheckIfUninstallDriversPageRequested());
            Assert.Null(_service.CheckIfInstallDriversPageRequested());
            Assert.False(_service.CheckIfUninstallConnectorPageRequested());
        }

        [Fact]
        public void OnlyTheFirstRequestOfALaunchIsTakenAndUnknownArgumentsAreNone()
        {
            // "-showUi" with a separate value is not a page request: the call returns false and
            // raises nothing.
            Assert.False(_service.OnNewRequestReceived(new[] { "UniversalInstaller.exe", "-showUi", "signaturePad" }));
            Assert.Empty(_pages);

            // Here the first element is already an argument; "-way2CallDialer" is unknown and no
            // page is raised for it.
            Assert.True(_service.OnNewRequestReceived(new[] { "-way2CallDialer", "-uninstallConnector", "-uninstallDrivers" }));

            // Only UninstallDrivers is raised although "-uninstallConnector" comes earlier, so
            // which request is taken does not follow argument position.
            Assert.Equal(new List<SoftwareManagementPage> { SoftwareManagementPage.UninstallDrivers }, _pages);
            Assert.False(_service.CheckIfUninstallConnectorPageRequested());
            Assert.Null(_service.CheckIfInstallDriversPageRequested());
        }
    }
}
