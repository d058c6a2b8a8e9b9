/*
 * Runs the modify-application dialog as a chain of views inside ApplicationModificationRegion. On
 * showing, it picks a starting view from the parameter. Selection views call back with the chosen
 * drivers, which are stored in fields and then used to navigate to the installation or
 * uninstallation view. When those finish, their callbacks navigate to the matching result view,
 * and that view's completion callback closes the dialog. Cancelling from the main view or a
 * selection view also closes it.
 */
using System.Collections.Generic;
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.Installation;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using CymeNia.UniversalInstaller.UI.Navigation;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationModification
{
    [UsedImplicitly]
    public class ModifyApplicationDialogViewModel : DialogViewModel
    {
        private readonly INavigationService _navigationService;
        private IReadOnlyCollection<ThirdParties> _driversToInstall;
        private IReadOnlyCollection<ThirdParties> _driversToUninstall;
        /// <summary>
        /// Driver to preselect on the install selection page; it is only set when the request asks
        /// for the install page and stays null otherwise.
        /// </summary>
        private ThirdParties? _driverMarkedToInstall;

        public ModifyApplicationDialogViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        protected override void OnShowing(object showingParameter)
        {
            // Casting null succeeds, so a null parameter fails at the property access below with
            // NullReferenceException; a parameter of another type makes the cast throw
            // InvalidCastException.
            var parameterFromDialog = (ModifyApplicationDialogNavigationParameter)showingParameter;
            if (parameterFromDialog.ModifyApplicationParameter == null)
            {
                // The main view gets three callbacks: cancel closes the dialog, and the other two
                // branch into the install or uninstall selection pages.
                var navigationParameter = new ModifyApplicationMainViewNavigationParameter(
                    parameterFromDialog.Application,
                    CancelModification,
                    NavigateToDriverToInstallSelection,
                    NavigateToDriverToUninstallSelection);

                _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.ModifyApplicationMainView,
                    navigationParameter);
            }
            else if (parameterFromDialog.ModifyApplicationParameter.UninstallDriverPageRequested)
            {
                // UninstallDriverPageRequested is checked first, so it wins when both requests are
                // present.
                NavigateToDriverToUninstallSelection();
            }
            else
            {
                // The requested driver is stored before navigating, because
                // NavigateToDriverToInstallSelection reads it from the field.
                _driverMarkedToInstall = parameterFromDialog.ModifyApplicationParameter.InstallDriverPageRequested;
                NavigateToDriverToInstallSelection();
            }
            base.OnShowing(showingParameter);
        }
        

        private void NavigateToDriverToInstallSelection()
        {
            // The next-page callback stores the selection and moves on to installation; cancelling
            // closes the whole dialog.
            var navigationParameter = new DriversSelectionNavigationParameter(
                OnDriverSelectionNextPageRequested,
                DriverSelectionOnCanceled, 
                false,
                _driverMarkedToInstall);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.DriversToInstallSelectionView, navigationParameter);
        }

        private void NavigateToDriversInstallation()
        {
            var navigationParameter = new DriversInstallationNavigationParameter(
                _driversToInstall, 
                OnDriversInstallationFinished);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.DriversInstallationView, navigationParameter);
        }

        private void NavigateToDriverToUninstallSelection()
        {
            // No preselected driver is passed here, so _driverMarkedToInstall only affects the
            // install selection page.
            var navigationParameter = new DriversSelectionNavigationParameter(
                OnDriversToUninstallSelected,
                DriverSelectionOnCanceled, false);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.DriversToUninstallSelectionView, navigationParameter);
        }

        private void NavigateToDriversUninstallation()
        {
            var navigationParameter = new DriversUninstallationNavigationParameter(
                _driversToUninstall,
                OnDriversUninstallationFinished);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.DriversUninstallationView, navigationParameter);
        }

        private void NavigateToDriversInstallationResult(
            IReadOnlyCollection<ThirdParties> installedDrivers,
            IReadOnlyCollection<ThirdParties> failedToInstalledDrivers)
        {
            // Close is passed as the completion callback, so leaving the result view ends the
            // dialog.
            var navigationParameter = new InstallationResultNavigationParameter(
                installedDrivers,
                failedToInstalledDrivers,
                Close);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.InstallationResultView, navigationParameter);
        }

        private void NavigateToDriversUninstallationResult(
            IReadOnlyCollection<ThirdParties> uninstalledDrivers,
            IReadOnlyCollection<ThirdParties> failedToUninstallDrivers)
        {
            // Uses the same completion callback as the install result, so the uninstall result
            // view also closes the dialog.
            var navigationParameter = new DriversUninstallationResultNavigationParameter(
                uninstalledDrivers,
                failedToUninstallDrivers,
                Close);

            _navigationService.Navigate(UniversalInstallerRegions.ApplicationModificationRegion, UniversalInstallerViews.DriversUninstallationResultView, navigationParameter);
        }

        /// <summary>
        /// Both cancel paths close the dialog directly, leaving no intermediate view.
        /// </summary>
        private void DriverSelectionOnCanceled()
        {
            Close();
        }

        private void CancelModification()
        {
            Close();
        }

        private void OnDriverSelectionNextPageRequested(IReadOnlyCollection<ThirdParties> driversToInstall)
        {
            // Stored first because NavigateToDriversInstallation reads the list from this field.
            _driversToInstall = driversToInstall;

            NavigateToDriversInstallation();
        }

        private void OnDriversInstallationFinished(
            IReadOnlyCollection<ThirdParties> installedDrivers,
            IReadOnlyCollection<ThirdParties> failedToInstalledDrivers)
        {
            NavigateToDriversInstallationResult(installedDrivers, failedToInstalledDrivers);
        }

        private void OnDriversToUninstallSelected(IReadOnlyCollection<ThirdParties> driversToUninstall)
        {
            // Stored first because NavigateToDriversUninstallation reads the list from this field.
            _driversToUninstall = driversToUninstall;

            NavigateToDriversUninstallation();
        }

        private void OnDriversUninstallationFinished(
            IReadOnlyCollection<ThirdParties> uninstalledDrivers,
            IReadOnlyCollection<ThirdParties> failedToUninstallDrivers)
        {
            NavigateToDriversUninstallationResult(uninstalledDrivers, failedToUninstallDrivers);
        }
    }
}
