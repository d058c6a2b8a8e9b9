/*
 * Drives the two driver selection view models straight through OnNavigatedTo. Each navigation
 * parameter carries a callback that stores the chosen drivers in _selected, and the tests check
 * which entries the pages list, which read as installed, and what their commands hand back.
 * Installed state comes from MSI upgrade codes written into the shared services before the page is
 * navigated to. Each test gets its own services, which are disposed after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using Prism.Regions;
using Xunit;

namespace CymeNia.Tests.UI
{
    /// <summary>
    /// The driver selection pages over the drivers the foundation supports, their installed state
    /// read by 018's checkers.
    /// </summary>
    public sealed class DriverPagesTests : IDisposable
    {
        /// <summary>
        /// A fresh instance for each fact, since xUnit creates a new test class instance per test;
        /// Dispose stops its server.
        /// </summary>
        private readonly UiServices _services = new UiServices();
        /// <summary>
        /// Written only by the selection callback in the navigation parameter, so it stays null
        /// until a page's command runs.
        /// </summary>
        private IReadOnlyCollection<ThirdParties> _selected;

        public void Dispose() => _services.Dispose();

        [Fact]
        public void InstallPageListsTheSupportedDriversWithTheirStateAndHandsOnTheSelection()
        {
            // Registered before the page is navigated to, because the driver factory reads the
            // installed state as it builds each entry.
            InstallAmbirDs687AndFingerprintReader();
            var page = _services.Resolve<DriversToInstallSelectionViewModel>();

            // The request preselects the dialer.
            Navigate(page, new DriversSelectionNavigationParameter(drivers => _selected = drivers, null, false, ThirdParties.Way2CallDialer));

            // Seven entries are expected, with the two scanner models sharing one group entry at
            // index 3.
            Assert.Equal(
                new[]
                {
                    UniversalInstallerResources.AutoDialer, UniversalInstallerResources.BarcodeScanner, UniversalInstallerResources.FingerprintReader,
                    UniversalInstallerResources.IdCardScanner, UniversalInstallerResources.LabelPrinter, UniversalInstallerResources.ReceiptPrinter,
                    UniversalInstallerResources.SignaturePad
                },
                page.Drivers.Select(d => d.DisplayName));
            // The scanner group reads as not installed although one of its models is installed, as
            // IsAnyDriverInstalled shows below.
            Assert.Equal(new[] { false, false, true, false, false, false, false }, page.Drivers.Select(d => d.IsInstalled));
            var scanners = (InstallCompositeDriverViewModel)page.Drivers.ElementAt(3);
            Assert.Equal(new[] { (ThirdParties.AmbirDs687IdCardScanner, true), (ThirdParties.AmbirDs687ixIdCardScanner, false) },
                scanners.ThirdPartiesDrivers.Select(d => (d.ThirdParty, d.IsInstalled)));
            Assert.True(scanners.IsAnyDriverInstalled);
            // Next is enabled at once because the preselected dialer is marked and not yet
            // installed.
            Assert.True(page.NextCommand.CanExecute(null));

            // Only a driver still to install enables Next.
            ((DriverViewModel)page.Drivers.First()).IsMarked = false;
            ((DriverViewModel)page.Drivers.ElementAt(2)).IsMarked = true;
            // Next stays disabled while the only marked driver is already installed.
            Assert.False(page.NextCommand.CanExecute(null));

            // The group marks its missing scanner only.
            scanners.IsMarked = true;
            // Marking the group counts as marking its missing model, so Next is enabled again.
            Assert.True(page.NextCommand.CanExecute(null));
            page.NextCommand.Execute(null);

            // Once a missing driver is marked, the marked installed fingerprint reader is handed
            // on too, followed by only the group model that is not installed.
            Assert.Equal(new[] { ThirdParties.DigitalPersonaFingerprint, ThirdParties.AmbirDs687ixIdCardScanner }, _selected);
        }

        [Fact]
        public void UninstallPageListsTheInstalledDriversOnly()
        {
            // Nothing is registered as installed yet, so the first navigation finds no driver to
            // list.
            var page = _services.Resolve<DriversToUninstallSelectionViewModel>();
            // The same parameter serves both navigations, and no driver is preselected.
            var parameter = new DriversSelectionNavigationParameter(drivers => _selected = drivers, null, false);

            Navigate(page, parameter);
            Assert.True(page.ShowNoDriversMessage);
            Assert.Empty(page.Drivers);

            InstallAmbirDs687AndFingerprintReader();
            // Navigating again rebuilds the list from the products registered since.
            Navigate(page, parameter);

            Assert.False(page.ShowNoDriversMessage);
            Assert.Equal(new[] { UniversalInstallerResources.FingerprintReader, UniversalInstallerResources.IdCardScanner }, page.Drivers.Select(d => d.DisplayName));
            // The group holds only the installed scanner model, not both models.
            var scanners = (UninstallCompositeDriverViewModel)page.Drivers.Last();
            Assert.Equal(ThirdParties.AmbirDs687IdCardScanner, scanners.ThirdPartiesDrivers.Single().ThirdParty);
            // Uninstall stays disabled until an entry is marked.
            Assert.False(page.UninstallCommand.CanExecute(null));

            scanners.IsMarked = true;
            page.UninstallCommand.Execute(null);

            Assert.Equal(ThirdParties.AmbirDs687IdCardScanner, _selected.Single());
        }

        /// <summary>
        /// By their MSI upgrade codes.
        /// </summary>
        private void InstallAmbirDs687AndFingerprintReader()
        {
            // Entries go into the dictionary behind the replaced upgrade-code viewer and last for
            // the rest of this test's services.
            _services.MsiProducts.VersionsByNameOrUpgradeCode["A2B15E21-8A08-4D4D-BB24-2CD6A1F07A4B"] = "1.4.6";
            _services.MsiProducts.VersionsByNameOrUpgradeCode["3D9DEB05-3CC9-4431-B9B7-F24CB4606D00"] = "1.4.0.835";
        }

        /// <summary>
        /// Bypasses the navigation service: the page gets a new NavigationContext whose only
        /// parameter is keyed by the parameter type's name.
        /// </summary>
        private static void Navigate(INavigationAware page, DriversSelectionNavigationParameter parameter)
        {
            var parameters = new NavigationParameters();
            parameters.Add(nameof(DriversSelectionNavigationParameter), parameter);
            page.OnNavigatedTo(new NavigationContext(parameters));
        }
    }
}
