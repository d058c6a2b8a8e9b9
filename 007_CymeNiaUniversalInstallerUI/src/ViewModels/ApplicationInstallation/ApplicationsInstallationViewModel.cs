/*
 * Drives the installation progress view. When navigation arrives, it reads the navigation
 * parameter, sets the total count and starts an asynchronous install through the installation
 * service. Each progress report is turned into bindable properties: the current position, the app
 * name with version, the download percentage, and the downloading and paused flags. When the
 * service returns, the installed and failed lists are handed back through the parameter's
 * callback.
 */
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.Wpf.Infrastructure;
using Prism.Mvvm;
using System.Collections.Generic;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationInstallation
{
    [UsedImplicitly]
    public class ApplicationsInstallationViewModel : BindableBase, INavigationAware
    {
        [NotNull] private readonly IApplicationInstallationService _applicationInstallationService;
        /// <summary>
        /// One-based position of the app currently being installed, shown against
        /// TotalApplicationsCount.
        /// </summary>
        private int _currentInstallingApplicationNumber;
        private bool _isDownloadingApplication;
        private int _currentDownloadProgressPercentage;
        private bool _isDownloadPaused;

        [NotNull] private string _currentInstallingApplicationName;
        private int _totalApplicationsCount;
        private ApplicationsInstallationNavigationParameter _navigationParameter;

        public int TotalApplicationsCount
        {
            get => _totalApplicationsCount;
            private set => SetProperty(ref _totalApplicationsCount, value);
        }

        public int CurrentInstallingApplicationNumber
        {
            get => _currentInstallingApplicationNumber;
            private set => SetProperty(ref _currentInstallingApplicationNumber, value);
        }

        [CanBeNull]
        public string CurrentInstallingApplicationName
        {
            get => _currentInstallingApplicationName;
            private set => SetProperty(ref _currentInstallingApplicationName, value);
        }

        public bool IsDownloadingApplication
        {
            get => _isDownloadingApplication;
            private set => SetProperty(ref _isDownloadingApplication, value);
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

        /// <summary>
        /// Calls DesignMode.ThrowIfIsNotInDesignMode and then sets sample counts of 5 and 3 so a
        /// design surface has something to display; no service is assigned in this constructor.
        /// </summary>
        public ApplicationsInstallationViewModel()
        {
            DesignMode.ThrowIfIsNotInDesignMode();

            // ReSharper disable once ExceptionNotDocumented
            TotalApplicationsCount = 5;

            // ReSharper disable once ExceptionNotDocumented
            CurrentInstallingApplicationNumber = 3;
        }

        public ApplicationsInstallationViewModel(
            [NotNull] IApplicationInstallationService applicationInstallationService)
        {
            _applicationInstallationService = applicationInstallationService;
        }


        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The parameter must be an ApplicationsInstallationNavigationParameter; it is kept in
            // a field because Install needs it again after the await.
            _navigationParameter = navigationContext.GetParameter<ApplicationsInstallationNavigationParameter>();

            IReadOnlyCollection<IApplicationController> apps = _navigationParameter.AppsToInstall;

            TotalApplicationsCount = apps.Count;
            // Install is async void and not awaited, so OnNavigatedTo returns while installation
            // is still running.
            Install(apps);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view, so
            // each navigation calls OnNavigatedTo again and starts a new install.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private async void Install(IReadOnlyCollection<IApplicationController> apps)
        {
            // A Progress instance created on the UI thread posts each report back through that
            // thread's synchronization context, so OnProgressChanged updates bound properties on
            // the UI thread.
            var progress = new System.Progress<ApplicationsInstallationProgress>(OnProgressChanged);
            ApplicationsInstallationResult result =
                await _applicationInstallationService.InstallApplicationsAsync(apps, progress);

            // The lists come from the service result and are passed back unchanged to the code
            // that started navigation.
            _navigationParameter.OnInstallationFinished(result.InstalledApplications,
                result.FailedToInstallApplications);
        }

        /// <summary>
        /// The position counts installed plus failed apps and adds one; for example 2 installed and
        /// 1 failed gives 4, shown as app 4 of TotalApplicationsCount. The name is formatted as the
        /// app name, a dash, and the version rendered with ToString(3).
        /// </summary>
        private void OnProgressChanged(ApplicationsInstallationProgress progress)
        {
            // ReSharper disable once ExceptionNotDocumented
            CurrentInstallingApplicationNumber = progress.InstalledApplications.Count +
                                                 progress.FailedToInstallApplications.Count + 1;
            // ReSharper disable once ExceptionNotDocumented
            CurrentInstallingApplicationName = $"{progress.CurrentlyInstallingApplication.Name} - {progress.CurrentlyInstallingApplicationVersion.Version.ToString(3)}";
            CurrentDownloadProgressPercentage = progress.CurrentlyDownloadingApplicationProgressPercentage;
            // True only while the current app is in the Downloading state; other states clear it.
            IsDownloadingApplication = progress.CurrentlyInstallingApplicationState == ApplicationInstallationState.Downloading;
            IsDownloadPaused = progress.IsDownloadingPaused;
        }
    }
}
