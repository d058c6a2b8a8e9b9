/*
 * Drives the installation dialog as a page flow inside one region: optional driver selection, then
 * consent, then driver installation if drivers were chosen, then application installation, and
 * finally the result page. Each page gets a navigation parameter holding callbacks into this
 * class, so control returns here after every step. The next page is chosen from the state held in
 * _appsToInstall and _driversToInstall. OnShowing seeds the app list and picks the first page, and
 * OnClosed clears both lists so that a later showing starts fresh.
 */
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Installation
{
    [UsedImplicitly]
    public sealed class InstallationDialogViewModel : DialogViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IDriverInstallationService _driverInstallationService;
        /// <summary>
        /// Null until the driver selection page reports a choice, and stays null when drivers were
        /// never suggested.
        /// </summary>
        private IReadOnlyCollection<ThirdParties> _driversToInstall;
        private IReadOnlyCollection<IApplicationController> _appsToInstall;

        public InstallationDialogViewModel(INavigationService navigationService, IDriverInstallationService driverInstallationService)
        {
            _navigationService = navigationService;
            _driverInstallationService = driverInstallationService;
        }
        
        protected override void OnShowing(object showingParameter)
        {
            // The showing parameter must be the collection of application controllers, and a
            // non-null object of another type throws InvalidCastException here.
            _appsToInstall = (IReadOnlyCollection<IApplicationController>) showingParameter;
            if (CheckIfShouldSuggestInstallDrivers())
            {
                NavigateToDriversSelection();
            }
            else
            {
                NavigateToTermsAndConditions();
            }
            base.OnShowing(showingParameter);
        }

        protected override void OnClosed()
        {
            _driversToInstall = null;
            _appsToInstall = null;
            base.OnClosed();
        }

        private void NavigateToDriversSelection()
        {
            var navigationParameter = new DriversSelectionNavigationParameter(
                DriverSelectionOnNextPageRequested,
                DriverSelectionOnCanceled,
                true);
            _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.DriversToInstallSelectionView, navigationParameter);
        }

        private void NavigateToTermsAndConditions()
        {
            var navigationParameters = new ConsentNavigationParameter(
                OnTermsAndConditionsAccepted,
                TermsAndConditionsOnBackRequested,
                TermsAndConditionOnClosed);
            _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.ConsentView, navigationParameters);
        }

        private void NavigateToDriversInstallation()
        {
            var navigationParameter = new DriversInstallationNavigationParameter(
                    _driversToInstall,
                    OnDriversInstallationFinished);
            _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.DriversInstallationView, navigationParameter);
        }

        private void NavigateToAppsInstallation()
        {
            var navigationParameter = new ApplicationsInstallationNavigationParameter(_appsToInstall, OnAppsInstallationFinished);
            _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.ApplicationsInstallationView, navigationParameter);
        }

        private void DriverSelectionOnCanceled()
        {
            Close();
        }

        private void DriverSelectionOnNextPageRequested(IReadOnlyCollection<ThirdParties> driversToInstall)
        {
            // The selection is stored before moving on so that OnTermsAndConditionsAccepted can
            // decide whether a driver step is needed.
            _driversToInstall = driversToInstall;
            NavigateToTermsAndConditions();
        }

        private void OnTermsAndConditionsAccepted()
        {
            // Example: a selection of two drivers leads to driver installation, while null
            // (drivers never offered) or an empty selection goes straight to application
            // installation.
            if (_driversToInstall != null && _driversToInstall.Count > 0)
            {
                NavigateToDriversInstallation();
            }
            else
            {
                NavigateToAppsInstallation();
            }
        }

        private void TermsAndConditionsOnBackRequested()
        {
            // Back returns to driver selection only when that page would be offered again.
            // Otherwise consent has no earlier page, so the dialog closes.
            if (CheckIfShouldSuggestInstallDrivers())
            {
                NavigateToDriversSelection();
            }
            else
            {
                Close();
            }
        }

        private bool CheckIfShouldSuggestInstallDrivers()
        {
            // Drivers are suggested only when a Connector app is in the set and at least one
            // supported driver is not yet installed; both conditions are re-checked on each call.
            return _appsToInstall.Any(a=> a.SupportedApplication == Foundation.SupportedApplicationsManagement.SupportedApplication.Connector)
                   && _driverInstallationService.SupportedDrivers.Any(d => !_driverInstallationService.CheckIfDriverInstalled(d));
        }
        
        private void TermsAndConditionOnClosed()
        {
            Close();
        }

        private void OnDriversInstallationFinished(IReadOnlyCollection<ThirdParties> installedDrivers, IReadOnlyCollection<ThirdParties> failedToInstalledDrivers)
        {
            // Any driver failure ends the flow here. The result page shows no installed apps and
            // lists every requested app as failed, and application installation never starts.
            if (failedToInstalledDrivers.Count > 0)
            {
                var navigationParameter = new InstallationResultNavigationParameter(
                    Enumerable.Empty<IApplicationController>().ToList(),
                    _appsToInstall,
                    installedDrivers, 
                    failedToInstalledDrivers,
                    Close);
                _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.InstallationResultView, navigationParameter);
            }
            else
            {
                // No driver failed, so the requested apps are installed next. The driver results
                // are not carried to the final result page.
                NavigateToAppsInstallation();
            }
        }

        private void OnAppsInstallationFinished(
            IReadOnlyCollection<IApplicationController> installedApps, 
            IReadOnlyCollection<IApplicationController> failedToInstallApps)
        {
            // This overload fills both driver lists with empty collections, so the result page
            // shows only the application outcomes.
            var navigationParameter = new InstallationResultNavigationParameter(installedApps, failedToInstallApps, Close);
            _navigationService.Navigate(UniversalInstallerRegions.InstallationRegion, UniversalInstallerViews.InstallationResultView, navigationParameter);
        }
    }
}
