/*
 * Shows the outcome of an uninstallation run. On navigation it reads a
 * DriversUninstallationResultNavigationParameter and turns each removed and each failed
 * ThirdParties value into a driver view model through the factory. These fill two observable
 * collections that the view binds to. The finish command calls back into the parameter that
 * arrived with the latest navigation.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using CymeNia.Common.Annotations;
    using CymeNia.Common.Extensions;
    using CymeNia.UniversalInstaller.UI.Navigation;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
    using Prism.Commands;
    using Prism.Regions;

    [UsedImplicitly]
    public class DriversUninstallationResultViewModel : INavigationAware
    {
        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private DriversUninstallationResultNavigationParameter _navigationParameter;
        private Action _finishAction;
        private readonly ObservableCollection<DriverViewModel> _uninstalledDrivers;
        private readonly ObservableCollection<DriverViewModel> _failedToUninstallDrivers;

        public IReadOnlyCollection<DriverViewModel> UninstalledDrivers => this._uninstalledDrivers;

        public IReadOnlyCollection<DriverViewModel> FailedToUninstallDrivers => this._failedToUninstallDrivers;

        public ICommand FinishCommand { get; }
        public DriversUninstallationResultViewModel(
            IDriverViewModelFactory driverViewModelFactory)
        {
            this._driverViewModelFactory = driverViewModelFactory;
            this._uninstalledDrivers = new ObservableCollection<DriverViewModel>();
            this._failedToUninstallDrivers = new ObservableCollection<DriverViewModel>();
            this.FinishCommand = new DelegateCommand(this.Finish);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this._navigationParameter = navigationContext.GetParameter<DriversUninstallationResultNavigationParameter>();
            // Bound to this parameter instance, so a later navigation with a new parameter
            // replaces the action that Finish runs.
            this._finishAction = this._navigationParameter.OnFinished;
            this.UpdateDriverUninstallationResults();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void UpdateDriverUninstallationResults()
        {
            // Both lists are built before either collection is touched, so if the factory throws,
            // the collections keep the previous results.
            var uninstalledDrivers = this._navigationParameter.UninstalledDrivers
                .Select(this._driverViewModelFactory.CreateFrom)
                .ToList();
            var failedDrivers = this._navigationParameter.FailedToUninstallDrivers
                .Select(this._driverViewModelFactory.CreateFrom)
                .ToList();

            // Clearing first makes a repeat navigation replace the earlier results instead of
            // appending to them. Order within each list follows the order the parameter gives.
            this._uninstalledDrivers.Clear();
            this._uninstalledDrivers.AddRange(uninstalledDrivers);
            this._failedToUninstallDrivers.Clear();
            this._failedToUninstallDrivers.AddRange(failedDrivers);
        }

        /// <summary>
        /// Needs OnNavigatedTo to have run first, since that is where the finish action is set.
        /// </summary>
        private void Finish()
        {
            this._finishAction.Invoke();
        }
    }
}
