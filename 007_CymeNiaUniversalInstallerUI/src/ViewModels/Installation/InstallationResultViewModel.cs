/*
 * Backs the installation result page. On each navigation it copies the outcome from
 * InstallationResultNavigationParameter into four observable lists. Drivers are wrapped through
 * the driver view-model factory, and installed apps are wrapped in InstalledApplicationViewModel.
 * The lists are created once and then cleared and refilled in place, so bindings to them stay
 * valid across navigations. The finish command launches each installed app marked for launch and
 * then runs the caller's finish callback, which in the installation dialog closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Installation
{
    [UsedImplicitly]
    public class InstallationResultViewModel : BindableBase, INavigationAware
    {
        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private InstallationResultNavigationParameter _navigationParameter;
        /// <summary>
        /// Set from the parameter in OnNavigatedTo, which must run before Finish is executed.
        /// </summary>
        private Action _finishAction;
        private readonly ObservableCollection<DriverViewModel> _installedDrivers;
        private readonly ObservableCollection<DriverViewModel> _failedToInstallDrivers;
        private readonly ObservableCollection<InstalledApplicationViewModel> _installedApps;
        /// <summary>
        /// Failed apps are kept as raw controllers, unlike installed apps, which are wrapped in
        /// view models so they can offer a launch command.
        /// </summary>
        private readonly ObservableCollection<IApplicationController> _failedToInstallApps;
        private bool _shouldShowResultsOfDriverInstallation;

        public System.Collections.Generic.IReadOnlyCollection<InstalledApplicationViewModel> InstalledApps { get { return _installedApps; } }
        public System.Collections.Generic.IReadOnlyCollection<IApplicationController> FailedToInstallApps { get { return _failedToInstallApps; } }

        public System.Collections.Generic.IReadOnlyCollection<DriverViewModel> InstalledDrivers { get { return _installedDrivers; } }
        public System.Collections.Generic.IReadOnlyCollection<DriverViewModel> FailedToInstallDrivers { get { return _failedToInstallDrivers; } }

        public bool ShouldShowResultsOfDriverInstallation
        {
            get { return _shouldShowResultsOfDriverInstallation; }
            private set { SetProperty(ref _shouldShowResultsOfDriverInstallation, value); }
        }

        public ICommand FinishCommand { get; }

        public InstallationResultViewModel(IDriverViewModelFactory driverViewModelFactory)
        {
            _driverViewModelFactory = driverViewModelFactory;
            _installedDrivers = new ObservableCollection<DriverViewModel>();
            _failedToInstallDrivers = new ObservableCollection<DriverViewModel>();
            _installedApps = new ObservableCollection<InstalledApplicationViewModel>();
            _failedToInstallApps = new ObservableCollection<IApplicationController>();

            FinishCommand = new DelegateCommand(Finish);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _navigationParameter = navigationContext.GetParameter<InstallationResultNavigationParameter>();
            _finishAction = _navigationParameter.OnFinished;

            // The visibility flag for driver results is set in the app step, because it depends
            // only on the app outcomes.
            UpdateDriverInstallationResults();
            UpdateApplicationInstallationResults();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void UpdateDriverInstallationResults()
        {
            // Both projections are materialized before the target lists are cleared, so an
            // exception from the factory leaves the previous contents in place.
            var installedDrivers = _navigationParameter.InstalledDrivers.Select(_driverViewModelFactory.CreateFrom).ToList();
            var failedToInstallDrivers = _navigationParameter.FailedToInstallDrivers.Select(_driverViewModelFactory.CreateFrom).ToList();

            _installedDrivers.Clear();
            _installedDrivers.AddRange(installedDrivers);

            _failedToInstallDrivers.Clear();
            _failedToInstallDrivers.AddRange(failedToInstallDrivers);
        }

        private void UpdateApplicationInstallationResults()
        {
            var installedApps = _navigationParameter.InstalledApps.Select(CreateFrom).ToList();

            _installedApps.Clear();
            _installedApps.AddRange(installedApps);

            _failedToInstallApps.Clear();
            _failedToInstallApps.AddRange(_navigationParameter.FailedToInstallApps);

            // Driver results are shown when any app failed or when no app was installed. Example:
            // 3 installed and 0 failed gives false, while 0 installed and 0 failed, as in a
            // driver-only run, gives true.
            ShouldShowResultsOfDriverInstallation = _failedToInstallApps.Count > 0 || _installedApps.Count == 0;
        }

        private static InstalledApplicationViewModel CreateFrom(IApplicationController applicationController)
        {
            return new InstalledApplicationViewModel(applicationController);
        }

        private void Finish()
        {
            // ToList takes a snapshot of the apps to launch before the loop runs their launch
            // commands.
            foreach (var app in InstalledApps.Where(app => app.ShouldLaunchAfterInstallation).ToList())
            {
                app.LaunchCommand.TryExecute();
            }
            // The finish callback runs only after every launch attempt has been made.
            _finishAction();
        }
    }
}
