using System;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories;
using CymeNia.Wpf.Infrastructure;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CymeNia.Common.DownloadManagement;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Localization;

namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation
{
    [UsedImplicitly]
    public sealed class DriversInstallationViewModel : BindableBase, INavigationAware
    {
        private readonly IDriverInstallationService _driverInstallationService;
        private readonly IDriverViewModelFactory _driverViewModelFactory;
        private int _currentInstallingDriverNumber;
        private bool _isDownloadingDriver;
        private int _currentDownloadProgressPercentage;
        private int _currentInstallationProgressPercentage;
        private bool _isDownloadPaused;
        private int _totalDriversCount;
        private DriverViewModel _currentInstallingDriver;
        private Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> _onInstallationFinishedCallback;
        private CancellationTokenSource _fakeInstallationProgressCancellationTokenSource;
        private bool _isInstallationStuck;

        public int TotalDriversCount
        {
            get => _totalDriversCount;
            private set => SetProperty(ref _totalDriversCount, value);
        }

        public int CurrentInstallingDriverNumber
        {
            get => _currentInstallingDriverNumber;
            private set => SetProperty(ref _currentInstallingDriverNumber, value);
        }

        public DriverViewModel CurrentInstallingDriver
        {
            get => _currentInstallingDriver;
            private set => SetProperty(ref _currentInstallingDriver, value);
        }

        public bool IsDownloadingDriver
        {
            get => _isDownloadingDriver;
            private set => SetProperty(ref _isDownloadingDriver, value);
        }

        public bool IsDownloadPaused
        {
            get => _isDownloadPaused;
            private set => SetProperty(ref _isDownloadPaused, value);
        }

        public int CurrentDownloadProgressPercentage
        {
            get => _currentDownloadProgressPercentage;
            private set => SetProperty(ref _currentDownloadProgressPercentage, value);
        }

        public int CurrentInstallationProgressPercentage
        {
            get => _currentInstallationProgressPercentage;
            private set => SetProperty(ref _currentInstallationProgressPercentage, value);
        }

        public bool IsInstallationStuck
        {
            get => _isInstallationStuck;
            private set => SetProperty(ref _isInstallationStuck, value);
        }

        /// <summary>
        /// Design-time constructor only: it throws outside the designer and fills sample values for
        /// the preview.
        /// </summary>
        public DriversInstallationViewModel()
        {
            DesignMode.ThrowIfIsNotInDesignMode();
            TotalDriversCount = 5;
            CurrentInstallingDriverNumber = 3;
            IsDownloadingDriver = true;
            CurrentDownloadProgressPercentage = 25;
            CurrentInstallingDriver = new DriverViewModel(ThirdParties.Way2CallDialer, "Auto Dialer", false);
        }

        public DriversInstallationViewModel(IDriverInstallationService driverInstallationService,
                                            IDriverViewModelFactory driverViewModelFactory)
        {
            _driverInstallationService = driverInstallationService;
            _driverViewModelFactory = driverViewModelFactory;
        }

        /// <summary>
        /// Installation starts right away, and IsNavigationTarget returns true, so each navigation
        /// here reuses this instance and starts a new run.
        /// </summary>
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            DriversInstallationNavigationParameter parameter = navigationContext.GetParameter<DriversInstallationNavigationParameter>();

            IReadOnlyCollection<ThirdParties> driversToInstall = parameter.DriversToInstall;
            _onInstallationFinishedCallback = parameter.OnInstallationFinished;
            TotalDriversCount = driversToInstall.Count;

            Install(driversToInstall);
        }

        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The finish callback runs once, after every driver has been processed, with the installed
        /// and failed lists from the result.
        /// </summary>
        private async void Install(IReadOnlyCollection<ThirdParties> drivers)
        {
            var progress = new Progress<DriversInstallationProgress>(OnDriversInstallationProgressChanged);
            DriversInstallationResult result = await _driverInstallationService.InstallDriversAsync(drivers, progress, OnDriverInstallationCompleted);

            _onInstallationFinishedCallback(result.InstalledDrivers, result.FailedToInstallDrivers);
        }

        /// <summary>
        /// On failure nothing is filled up, so the installation bar stays where the fake progress
        /// left it.
        /// </summary>
        private async Task OnDriverInstallationCompleted(bool inInstalledSuccessfully)
        {
            if (inInstalledSuccessfully)
            {
                // If driver installation finished earlier than fake installation progress, play out progress animation till the end
                await CompleteFakeInstallationProgressAsync();
            }
        }

        // Here is a singular problem we are solving by making fake installation progress
        // DriverInstallationService calls RunAndWaitAsync on Installation instance
        //  Installation instance starts downloading its content
        //  Installation content may be exe file, or it could be msi file which is meant to make a separate download as well
        //  Downloader reports download progress, Installation translates it and reports to the subscribers via IProgress<>
        //  But that doesn't work in few driver installations (like EA Pingboard) because there installation content is not an msi nor exe
        //  EA Pingboard installation package is a zip file, which Installation extracts and runs installing exe found inside
        //   but that operation is not cancelable nor reporting progress (actually looks like a library bug)
        //   then after that completes, Installation goes into validating installation again (still not cancelable nor reporting progress)
        // So we just make fake progress changing indeterminate state, till we get actual progress back

        private void OnDriversInstallationProgressChanged(DriversInstallationProgress driversInstallationProgress)
        {
            // Preparing marks the start of the next driver, so per-driver state is reset here. The
            // number counts finished drivers plus one: 2 installed and 1 failed gives driver 4 of
            // TotalDriversCount.
            if (driversInstallationProgress.CurrentlyInstallationDriverProgress.State == InstallationState.Preparing)
            {
                CurrentInstallingDriver = _driverViewModelFactory.CreateFrom(driversInstallationProgress.CurrentlyInstallingDriver);
                CurrentInstallingDriverNumber = driversInstallationProgress.InstalledDrivers.Count
                                                + driversInstallationProgress.FailedToInstallDrivers.Count + 1;

                CurrentDownloadProgressPercentage = 0;
                IsDownloadingDriver = true;

                CurrentInstallationProgressPercentage = 0;
                IsInstallationStuck = false;
            }

            OnDriverInstallationProgressChanged(driversInstallationProgress.CurrentlyInstallationDriverProgress);
        }

        private void OnDriverInstallationProgressChanged(InstallationProgress progress)
        {
            // A Preparing driver counts as downloading but is shown as paused until the download
            // reports its own state.
            IsDownloadPaused = progress.State == InstallationState.Preparing;
            IsDownloadingDriver = progress.State == InstallationState.Preparing || progress.State == InstallationState.Downloading;

            if (progress.State == InstallationState.Downloading)
            {
                // Download percentage and pause state come from these events, not from the
                // IProgress reports.
                progress.DownloadOperationProgress.DownloadingProgressChanged += DownloadOperationProgressOnDownloadingProgressChanged;
                progress.DownloadOperationProgress.DownloadingStateChanged += DownloadOperationProgressOnDownloadingStateChanged;
            }
            else if (progress.State == InstallationState.Installing)
            {
                // Installing reports no progress, so a fresh token source drives the fake bar for
                // this driver. Any state other than Downloading or Installing cancels it.
                _fakeInstallationProgressCancellationTokenSource = new CancellationTokenSource();
                RunFakeInstallationProgress(_fakeInstallationProgressCancellationTokenSource.Token);
            }
            else
            {
                _fakeInstallationProgressCancellationTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// 4 stages of 25 steps add exactly 100 percent. The delay grows with each step and stage:
        /// stage sums are 30, 60, 90 and 120 seconds, about 5 minutes in all. The first step of
        /// each stage has no delay. Cancellation ends the run silently.
        /// </summary>
        private async void RunFakeInstallationProgress(CancellationToken cancellationToken)
        {
            var multipliers = new[] {0.1, 0.2, 0.3, 0.4};
            try
            {
                for (var stage = 0; stage < 4; ++stage)
                {
                    double multiplier = multipliers[stage];
                    for (var step = 0; step < 25; ++step)
                    {
                        await Task.Delay((int)(1000 * step * multiplier), cancellationToken);
                        ++CurrentInstallationProgressPercentage;
                    }
                }
                // Reached only if nothing cancelled the run within those 5 minutes.
                IsInstallationStuck = true;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Fills the rest at 10 ms per percent, so 40 percent takes 60 steps, about 0.6 s. At 100
        /// it returns at once.
        /// </summary>
        private async Task CompleteFakeInstallationProgressAsync()
        {
            while (CurrentInstallationProgressPercentage < 100)
            {
                await Task.Delay(10);
                ++CurrentInstallationProgressPercentage;
            }
        }

        private void DownloadOperationProgressOnDownloadingStateChanged(object sender, DownloadingStateChangedEventArgs e)
        {
            // Only PausedNoNetwork sets the flag. Any other new state clears it.
            IsDownloadPaused = e.NewState == DownloadingState.PausedNoNetwork;
        }

        private void DownloadOperationProgressOnDownloadingProgressChanged(object sender, DownloadingProgressChangedEventArgs e)
        {
            CurrentDownloadProgressPercentage = e.ProgressPercentage;
        }
    }
}
