/*
 * Drives the uninstallation page. On navigation it takes the driver list from a
 * DriversUninstallationNavigationParameter and starts the service's uninstall run in the
 * background. When the run ends, it hands the removed and failed lists to the parameter's
 * callback. Progress reports from the service update the driver counter and the current driver.
 * The progress bar is simulated: a timed loop creeps it upward while a driver is in the
 * Uninstalling state, and a fast fill takes it to 100 when a driver succeeds. A parameterless
 * constructor supplies sample values for the designer.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CymeNia.Common.Annotations;
    using CymeNia.Installation.ThirdParty;
    using CymeNia.Installation.ThirdParty.Uninstallation;
    using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
    using CymeNia.UniversalInstaller.Foundation.Interfaces;
    using CymeNia.UniversalInstaller.UI.Navigation;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
    using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
    using CymeNia.Wpf.Infrastructure;
    using Prism.Mvvm;
    using Prism.Regions;

    [UsedImplicitly]
    public class DriversUninstallationViewModel : BindableBase, INavigationAware
    {
        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private readonly IDriverInstallationService _driverInstallationService;
        private int _currentUninstallingDriverNumber;
        private int _currentUninstallProgressPercentage;
        private int _totalDriversCount;
        private bool _isUninstallationStuck;
        /// <summary>
        /// Stops the current simulated progress loop; it is replaced each time a driver enters the
        /// Uninstalling state.
        /// </summary>
        private CancellationTokenSource _fakeUninstallProgressCancellationTokenSource;
        private DriverViewModel _currentUninstallingDriver;
        private Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> _onUninstallationFinishedCallback;

        public int TotalDriversCount
        {
            get => this._totalDriversCount;
            private set => this.SetProperty(ref this._totalDriversCount, value);
        }

        public int CurrentUninstallingDriverNumber
        {
            get => this._currentUninstallingDriverNumber;
            private set => this.SetProperty(ref this._currentUninstallingDriverNumber, value);
        }

        public DriverViewModel CurrentUninstallingDriver
        {
            get => this._currentUninstallingDriver;
            private set => this.SetProperty(ref this._currentUninstallingDriver, value);
        }

        public int CurrentUninstallProgressPercentage
        {
            get => this._currentUninstallProgressPercentage;
            private set => this.SetProperty(ref this._currentUninstallProgressPercentage, value);
        }

        public bool IsUninstallationStuck
        {
            get => this._isUninstallationStuck;
            private set => this.SetProperty(ref this._isUninstallationStuck, value);
        }

        public DriversUninstallationViewModel()
        {
            // The values below are sample data for the designer.
            DesignMode.ThrowIfIsNotInDesignMode();

            this.TotalDriversCount = 5;
            this.CurrentUninstallingDriverNumber = 3;
            this.CurrentUninstallProgressPercentage = 69;
            this.CurrentUninstallingDriver = new DriverViewModel(ThirdParties.Way2CallDialer, "Auto Dialer", false);
        }

        public DriversUninstallationViewModel(
            IDriverViewModelFactory driverViewModelFactory,
            IDriverInstallationService driverInstallationService)
        {
            this._driverViewModelFactory = driverViewModelFactory;
            this._driverInstallationService = driverInstallationService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var parameter = navigationContext.GetParameter<DriversUninstallationNavigationParameter>();

            var drivers = parameter.DriversToUninstall;
            this._onUninstallationFinishedCallback = parameter.OnUninstallationFinished;

            this.TotalDriversCount = drivers.Count;
            // Uninstall is async void, so this returns at once while the run carries on in the
            // background.
            this.Uninstall(drivers);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private async void Uninstall(IReadOnlyCollection<ThirdParties> drivers)
        {
            // Progress<T> posts each report to the synchronization context captured here. Property
            // changes from the handler therefore happen on that context, typically the UI thread
            // when navigation runs there.
            var progress = new Progress<DriversUninstallationProgress>(this.OnDriversUninstallationProgressChanged);
            var uninstallationResult = await this._driverInstallationService.UninstallDriversAsync(drivers, progress, this.OnDriverUninstallationCompleted);
            this._onUninstallationFinishedCallback.Invoke(uninstallationResult.UninstalledDrivers, uninstallationResult.FailedToUninstallDrivers);
        }

        private async Task OnDriverUninstallationCompleted(bool onUninstalledSuccessfully)
        {
            // A failed driver leaves the bar where the simulated loop stopped; only success fills
            // it.
            if (onUninstalledSuccessfully)
            {
                await this.CompleteFakeUninstallProgressAsync();
            }
        }

        private void OnDriversUninstallationProgressChanged(DriversUninstallationProgress driversUninstallProgress)
        {
            // The driver being worked on is the one after all finished ones. Example: 2 removed
            // and 1 failed gives driver number 4.
            this.CurrentUninstallingDriverNumber = driversUninstallProgress.UninstalledDrivers.Count + driversUninstallProgress.FailedToUninstallDrivers.Count + 1;
            // Preparing marks the start of a new driver, so the bar and the stuck hint are reset for
            // it.
            if (driversUninstallProgress.CurrentlyUninstallationDriverProgress.State == UninstallationState.Preparing)
            {
                this.CurrentUninstallingDriver = this._driverViewModelFactory.CreateFrom(driversUninstallProgress.CurrentlyUninstallingDriver);
                this.CurrentUninstallProgressPercentage = 0;
                this.IsUninstallationStuck = false;
            }

            this.OnDriverUninstallProgressChanged(driversUninstallProgress.CurrentlyUninstallationDriverProgress.State);
        }

        private void OnDriverUninstallProgressChanged(UninstallationState state)
        {
            // Any other state stops the loop. The percentage stays where it stopped until the next
            // Preparing resets it or a success fills it.
            if (state == UninstallationState.Uninstalling)
            {
                this._fakeUninstallProgressCancellationTokenSource = new CancellationTokenSource();
                this.RunFakeUninstallProgress(this._fakeUninstallProgressCancellationTokenSource.Token);
            }
            else
            {
                this._fakeUninstallProgressCancellationTokenSource?.Cancel();
            }
        }

        private async void RunFakeUninstallProgress(CancellationToken cancellationToken)
        {
            // Four stages of 25 steps add 100 points in total. Each step waits 1000 × step ×
            // multiplier ms, so a stage lasts about 300,000 × multiplier ms. That gives 30, 60, 90
            // and 120 seconds, about five minutes overall, slowing as it goes.
            var multipliers = new[] { 0.1d, 0.2d, 0.3d, 0.4d };

            // Cancellation from Task.Delay surfaces as an OperationCanceledException. It is
            // swallowed, so the loop just ends without setting the stuck flag.
            try
            {
                for (var stage = 0; stage < multipliers.Length; stage++)
                {
                    var multiplier = multipliers[stage];

                    for (var step = 0; step < 25; step++)
                    {
                        await Task.Delay((int)(1000 * step * multiplier), cancellationToken);
                        this.CurrentUninstallProgressPercentage++;
                    }
                }

                // Set only when the whole schedule runs without being cancelled, so the view can
                // show the stuck hint.
                this.IsUninstallationStuck = true;
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task CompleteFakeUninstallProgressAsync()
        {
            // Adds one point every 10 ms or so from wherever the bar is; from 40 that is 60 steps,
            // at least 0.6 seconds. If the bar is already at 100 or above, it returns at once.
            while (this.CurrentUninstallProgressPercentage < 100)
            {
                await Task.Delay(10);
                this.CurrentUninstallProgressPercentage++;
            }
        }
    }
}
