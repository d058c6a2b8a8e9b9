/*
 * Checks the order in which the installation dialog navigates its pages by reading the calls that
 * the recording navigation service keeps. Only the driver selection and consent view models are
 * registered as pages that receive their parameters. For the installing and result pages, the
 * tests take the last recorded parameter and invoke its callbacks themselves, which moves the
 * dialog to its next step. Applications come from the offered catalogue after signing in, and each
 * close of the dialog is counted in _closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI;
using CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using CymeNia.UniversalInstaller.UI.ViewModels.Installation;
using CymeNia.Wpf.Dialogs;
using Xunit;

namespace CymeNia.Tests.UI
{
    /// <summary>
    /// The installation dialog's pages in its region, with the selection and consent pages' own
    /// view models; the installing pages are left at the parameters they are handed.
    /// </summary>
    public sealed class InstallationDialogTests : IDisposable
    {
        private readonly UiServices _services = new UiServices();
        private readonly DriversToInstallSelectionViewModel _driversPage;
        private readonly ConsentViewModel _consentPage;
        private readonly InstallationDialogViewModel _dialog;
        /// <summary>
        /// Incremented by the close callback handed to OnShowing, so a finished or abandoned flow
        /// should raise it by exactly one.
        /// </summary>
        private int _closed;

        /// <summary>
        /// The catalogue is written to the server, and the two pages are registered before the
        /// dialog first navigates, so navigations to these views reach the resolved view models.
        /// </summary>
        public InstallationDialogTests()
        {
            _services.OfferApplications();
            _driversPage = _services.Resolve<DriversToInstallSelectionViewModel>();
            _consentPage = _services.Resolve<ConsentViewModel>();
            _services.Navigation.Pages[UniversalInstallerViews.DriversToInstallSelectionView] = _driversPage;
            _services.Navigation.Pages[UniversalInstallerViews.ConsentView] = _consentPage;
            _dialog = _services.Resolve<InstallationDialogViewModel>();
        }

        public void Dispose() => _services.Dispose();

        /// <summary>
        /// Targets only, in call order; the regions are checked separately.
        /// </summary>
        private IEnumerable<string> Pages => _services.Navigation.Calls.Select(call => call.Target);

        [Fact]
        public async Task StepsGoFromTheDriversThroughConsentToTheResult()
        {
            var applications = await LoadAsync("Connector", "Time Tracker");
            // Showing the dialog makes its first navigation.
            Show(applications);

            // A Connector is to be installed and drivers are missing: the drivers come first.
            _driversPage.Drivers.OfType<DriverViewModel>().Single(d => d.ThirdParty == ThirdParties.SignaturePad).IsMarked = true;
            // Next hands on the marked signature pad and moves to consent.
            _driversPage.NextCommand.Execute(null);
            // Install stays disabled until the terms are accepted.
            Assert.False(_consentPage.InstallCommand.CanExecute(null));
            _consentPage.IsAccepted = true;
            _consentPage.InstallCommand.Execute(null);

            // After consent, the dialog navigates to driver installation first, passing the
            // selection.
            var drivers = (DriversInstallationNavigationParameter)_services.Navigation.Last;
            Assert.Equal(new[] { ThirdParties.SignaturePad }, drivers.DriversToInstall);
            // Reporting the driver as installed moves the dialog on to application installation,
            // with the very collection it was shown with.
            drivers.OnInstallationFinished(new[] { ThirdParties.SignaturePad }, new ThirdParties[0]);
            var installation = (ApplicationsInstallationNavigationParameter)_services.Navigation.Last;
            Assert.Same(applications, installation.AppsToInstall);
            // One application succeeds and one fails, and the result page receives both lists.
            installation.OnInstallationFinished(applications.Take(1).ToList(), applications.Skip(1).ToList());
            var result = (InstallationResultNavigationParameter)_services.Navigation.Last;
            Assert.Equal(new[] { "Connector", "Time Tracker" }, result.InstalledApps.Concat(result.FailedToInstallApps).Select(a => a.Name));
            // The dialog closes only when the result page reports that it is finished.
            Assert.Equal(0, _closed);
            result.OnFinished();

            Assert.Equal(1, _closed);
            Assert.Equal(
                new[]
                {
                    UniversalInstallerViews.DriversToInstallSelectionView, UniversalInstallerViews.ConsentView, UniversalInstallerViews.DriversInstallationView,
                    UniversalInstallerViews.ApplicationsInstallationView, UniversalInstallerViews.InstallationResultView
                },
                Pages);
            // Every page, consent and result included, goes to the single installation region.
            Assert.All(_services.Navigation.Calls, call => Assert.Equal(UniversalInstallerRegions.InstallationRegion, call.Region));
        }

        [Fact]
        public async Task BackReturnsToTheDriversAndAFailedDriverFailsEveryApplication()
        {
            var applications = await LoadAsync("Connector");
            Show(applications);
            // Next moves to consent even with no driver marked.
            _driversPage.NextCommand.Execute(null);
            // Back from consent navigates to the driver page again, which is recorded as a new
            // call.
            _consentPage.GoBackCommand.Execute(null);
            _driversPage.Drivers.OfType<DriverViewModel>().Single(d => d.ThirdParty == ThirdParties.DymoLabelPrinter).IsMarked = true;
            _driversPage.NextCommand.Execute(null);
            _consentPage.IsAccepted = true;
            _consentPage.InstallCommand.Execute(null);

            ((DriversInstallationNavigationParameter)_services.Navigation.Last).OnInstallationFinished(new ThirdParties[0], new[] { ThirdParties.DymoLabelPrinter });

            // A failed driver skips application installation entirely: the result receives the
            // shown collection as failed, nothing as installed, and the failed driver.
            var result = (InstallationResultNavigationParameter)_services.Navigation.Last;
            Assert.Empty(result.InstalledApps);
            Assert.Same(applications, result.FailedToInstallApps);
            Assert.Equal(new[] { ThirdParties.DymoLabelPrinter }, result.FailedToInstallDrivers);
            Assert.Equal(
                new[]
                {
                    UniversalInstallerViews.DriversToInstallSelectionView, UniversalInstallerViews.ConsentView, UniversalInstallerViews.DriversToInstallSelectionView,
                    UniversalInstallerViews.ConsentView, UniversalInstallerViews.DriversInstallationView, UniversalInstallerViews.InstallationResultView
                },
                Pages);
        }

        [Fact]
        public async Task WithoutAConnectorTheDialogStartsAtConsentAndBackCloses()
        {
            // Without the Connector in the list, the driver step is left out and consent is the
            // first page.
            var applications = await LoadAsync("ConciergeLink");
            Show(applications);
            _consentPage.IsAccepted = true;
            _consentPage.InstallCommand.Execute(null);
            // With no drivers to install, consent leads straight to application installation.
            Assert.Same(applications, ((ApplicationsInstallationNavigationParameter)_services.Navigation.Last).AppsToInstall);

            // Showing the dialog again restarts at consent; Back from this first page closes the
            // dialog instead of navigating.
            Show(applications);
            _consentPage.GoBackCommand.Execute(null);

            // Only that Back counts as a close, because the first run was left at application
            // installation.
            Assert.Equal(1, _closed);
            Assert.DoesNotContain(UniversalInstallerViews.DriversToInstallSelectionView, Pages);
        }

        /// <summary>
        /// Signs in first so the application service can fetch the catalogue; the names pick the
        /// applications and set their order, and Single throws if the catalogue has none or several
        /// of a name.
        /// </summary>
        private async Task<IReadOnlyCollection<IApplicationController>> LoadAsync(params string[] names)
        {
            await _services.SignInAsync();
            // The Result property of the awaited value holds the loaded applications.
            var loaded = (await _services.Resolve<IApplicationService>().GetApplicationsAsync()).Result;
            return names.Select(name => loaded.Single(a => a.Name == name)).ToList();
        }

        /// <summary>
        /// Calls OnShowing through the dialog interface with the applications as the showing
        /// parameter and a close callback that counts in _closed; the third argument is passed as
        /// null.
        /// </summary>
        private void Show(IReadOnlyCollection<IApplicationController> applications)
        {
            ((IDialogViewModel)_dialog).OnShowing(applications, () => _closed++, null);
        }
    }
}
