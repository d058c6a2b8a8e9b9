/*
 * Backs the application selection screen. It loads application controllers from the application
 * service, wraps each one in an ApplicationViewModel for the bound list, and keeps a map from each
 * view model back to its controller. The install command is enabled by a count of marked items,
 * which is recomputed whenever an item raises Marked. On navigation it loads the list once and
 * then may open a pending driver install or uninstall dialog. Installing gathers the marked
 * controllers, asks the user about missing dependencies, retries until the internet is reachable,
 * shows the installation dialog, and then reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.ViewModels.Dialogs;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.SystemUtilities;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels
{
    [UsedImplicitly]
    public class ApplicationsSelectionViewModel : BindableBase, INavigationAware
    {
        private readonly IApplicationService _applicationService;
        private readonly IDialogService _dialogService;
        private readonly IApplicationDispatcher _dispatcher;
        private readonly INavigationService _navigationService;
        private readonly INetworkManager _networkManager;
        private readonly IUniversalInstallerFoundationConfiguration _universalInstallerFoundationConfiguration;
        private readonly ILauncher _launcher;
        private readonly IDriverInstallationRequestService _driverInstallationRequestService;
        /// <summary>
        /// Bound to the view and replaced as a whole on each successful load; every item in it has
        /// ApplicationOnMarked attached to its Marked event.
        /// </summary>
        private readonly ObservableCollection<ApplicationViewModel> _applications;
        /// <summary>
        /// Rebuilt on each successful load so it matches _applications; read forward to find the
        /// controllers of marked items, and in reverse by GetViewModelFor.
        /// </summary>
        private readonly IDictionary<ApplicationViewModel, IApplicationController> _viewModelToControllerDictionary;
        private readonly DelegateCommand _installCommand;

        private int _markedAppsCount;
        private bool _isLoadingApplications;
        private bool _shouldShowError;
        /// <summary>
        /// Stops a second Install run from starting while the awaited installation flow of the
        /// first is still in progress.
        /// </summary>
        private bool _isInstalling;
        /// <summary>
        /// Set by every load attempt; OnNavigatedTo skips reloading and opens the driver dialogs
        /// only when it is true.
        /// </summary>
        private bool _isApplicationsLoaded;

        public IEnumerable<ApplicationViewModel> Applications
        {
            get { return _applications; }
        }

        public int MarkedAppsCount
        {
            get { return _markedAppsCount; }
            private set
            {
                if (SetProperty(ref _markedAppsCount, value))
                {
                    // The install command's CanExecute reads this count, so the view must be told
                    // to re-query it whenever the count changes.
                    _installCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsLoadingApplications
        {
            get { return _isLoadingApplications; }
            private set { SetProperty(ref _isLoadingApplications, value); }
        }

        public bool ShouldShowError
        {
            get { return _shouldShowError; }
            private set { SetProperty(ref _shouldShowError, value); }
        }

        public ICommand InstallCommand
        {
            get { return _installCommand; }
        }

        public ICommand UpdateApplicationsCommand { get; }
        public ICommand OpenSettingsCommand { get; }

        public ApplicationsSelectionViewModel()
        {
            // Exists only for the designer; outside design mode this throws.
            DesignMode.ThrowIfIsNotInDesignMode();
        }

        public ApplicationsSelectionViewModel(IApplicationService applicationService,
            IDialogService dialogService,
            IApplicationDispatcher dispatcher,
            INavigationService navigationService,
            INetworkManager networkManager,
            IUniversalInstallerFoundationConfiguration universalInstallerFoundationConfiguration,
            ILauncher launcher,
            IDriverInstallationRequestService driverInstallationRequestService)
        {
            _applicationService = applicationService;
            _dialogService = dialogService;
            _dispatcher = dispatcher;
            _navigationService = navigationService;
            _networkManager = networkManager;
            _universalInstallerFoundationConfiguration = universalInstallerFoundationConfiguration;
            _launcher = launcher;
            _driverInstallationRequestService = driverInstallationRequestService;

            _applications = new ObservableCollection<ApplicationViewModel>();
            _viewModelToControllerDictionary = new Dictionary<ApplicationViewModel, IApplicationController>();
            // Install can run only while at least one application is marked.
            _installCommand = new DelegateCommand(Install, () => MarkedAppsCount != 0);
            UpdateApplicationsCommand = new DelegateCommand(UpdateApplications);
            OpenSettingsCommand = new DelegateCommand(OpenSettings);
        }

        /// <summary>
        /// Tracks the page on every visit but fetches applications only until a load succeeds, so
        /// coming back to this view later does not fetch them again.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            TrackerContext.Current.TrackPage(UiPage.AppSelection);

            if (!_isApplicationsLoaded)
            {
                _isApplicationsLoaded = await UpdateApplicationsAsync();
            }

            if (!_isApplicationsLoaded)
            {
                return; //we will try to update apps and after that will check if driver installation needed
            }

            // Both requests are read before branching, and an uninstall request takes priority
            // when both are pending.
            var isUninstallDriversRequested = _driverInstallationRequestService.CheckIfUninstallDriversPageRequested();
            var driverToInstall = _driverInstallationRequestService.CheckIfInstallDriversPageRequested();
            if (isUninstallDriversRequested)
            {
                OpenUninstallDriversDialog();
            }
            else if (driverToInstall != null)
            {
                OpenInstallDriversDialog(driverToInstall.Value);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The refresh command always reloads, even after an earlier success, and records whether
        /// this attempt worked.
        /// </summary>
        private async void UpdateApplications()
        {
            _isApplicationsLoaded = await UpdateApplicationsAsync();
        }

        private void OpenSettings()
        {
            _navigationService.Navigate(UniversalInstallerRegions.ContentRegion, UniversalInstallerViews.SettingsView);
        }

        private async Task<bool> UpdateApplicationsAsync()
        {
            // A load that is already running makes this return true at once without waiting for
            // it, so callers treat the list as loaded.
            if (IsLoadingApplications)
            {
                return true;
            }

            ShouldShowError = false;
            IsLoadingApplications = true;
            var result = await _applicationService.GetApplicationsAsync();
            IsLoadingApplications = false;
            if (result.IsSuccessful)
            {
                _viewModelToControllerDictionary.Clear();
                // Results are sorted by GetApplicationOrderingKey and any controller whose
                // available version cannot be resolved is dropped. The map is filled as a side
                // effect of Select, so it only holds entries once ToList runs.
                var apps = result.Result.OrderBy(GetApplicationOrderingKey)
                    .Where(a => a.GetAvailableVersion().IsSuccessful)
                    .Select(controller =>
                    {
                        var viewModel = CreateFrom(controller);
                        _viewModelToControllerDictionary.Add(viewModel, controller);
                        return viewModel;
                    })
                    .ToList();

                // Handlers are detached from the old items before they are removed, so replaced
                // items no longer change the count.
                _applications.ForEach(a => a.Marked -= ApplicationOnMarked);

                // The bound collection is changed on the dispatcher because this code runs after
                // an await.
                _dispatcher.Invoke(() =>
                {
                    _applications.Clear();
                    _applications.AddRange(apps);
                });

                _applications.ForEach(a => a.Marked += ApplicationOnMarked);
            }
            else
            {
                // On failure the list is emptied and the error flag is shown; the map is left
                // untouched.
                _applications.Clear();
                ShouldShowError = true;
            }

            // Reset after every attempt, so the install command is disabled until something is
            // marked again.
            MarkedAppsCount = 0;
            return result.IsSuccessful;
        }

        private void OpenUninstallDriversDialog()
        {
            // The uninstall page is reached through the first application that allows
            // modification. If there is none, nothing opens, but the request is still cancelled so
            // it does not open on a later navigation.
            var modifiableApplicationViewModel = Applications.FirstOrDefault(a => a.AllowToModify);
            var modifyParameter = new ModifyApplicationParameter(uninstallDriverPageRequested: true);
            modifiableApplicationViewModel?.ModifyCommand.Execute(modifyParameter);

            _driverInstallationRequestService.CancelUninstallDriversPageRequest();
        }

        private void OpenInstallDriversDialog(ThirdParties driverToInstall)
        {
            // Uses the same first modifiable application as the uninstall path, passing the
            // requested driver through the parameter.
            var modifiableApplicationViewModel = Applications.FirstOrDefault(a => a.AllowToModify);
            var modifyParameter = new ModifyApplicationParameter(installDriverRequested: driverToInstall);
            modifiableApplicationViewModel?.ModifyCommand.Execute(modifyParameter);

            _driverInstallationRequestService.CancelInstallDriversPageRequest();
        }

        /// <summary>
        /// Gives a fixed display order, for example ConciergeLink 0 before KeyLink 3. Any other
        /// value throws, and that exception would come out of the load.
        /// </summary>
        private static int GetApplicationOrderingKey(IApplicationController applicationController)
        {
            switch (applicationController.SupportedApplication)
            {
                case SupportedApplication.ConciergeLink:
                    return 0;
                case SupportedApplication.Connector:
                    return 1;
                case SupportedApplication.TimeTracker:
                    return 2;
                case SupportedApplication.KeyLink:
                    return 3;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplicationOnMarked(object sender, EventArgs e)
        {
            // Recounts all items instead of adding or subtracting one, so marking and unmarking
            // are both handled. For example, three marked items give a count of 3.
            MarkedAppsCount = Applications.Count(a => a.IsMarkedToInstall);
        }

        private async void Install()
        {
            if (_isInstalling)
            {
                return;
            }

            // The flag is cleared only after the whole installation flow, including the reload,
            // has finished.
            _isInstalling = true;
            await InstallApplicationsAsync();
            _isInstalling = false;
        }

        private async Task InstallApplicationsAsync()
        {
            var controllersToInstall = _viewModelToControllerDictionary
                .Where(a => a.Key.IsMarkedToInstall)
                .Select(a => a.Value)
                .ToList();

            // Iterates over a copy because accepted dependencies are appended to
            // controllersToInstall inside the loop; appended dependencies are not checked for
            // dependencies of their own.
            foreach (var applicationController in controllersToInstall.ToList())
            {
                var versionResult = applicationController.GetAvailableVersion();
                if (!versionResult.IsSuccessful)
                {
                    continue;
                }

                // Keeps dependencies that should and can be installed and are not already in the
                // list. Because the list grows, a dependency accepted for an earlier application
                // is not asked about again.
                var shouldShowDependencyInstallationDialog = versionResult.Result.Dependencies
                    .Where(d => d.CheckIfShouldBeInstalled() && d.CheckIfCanBeInstalled())
                    .Where(d => !controllersToInstall.Contains(d.DependsOnApplication))
                    .ToList();

                foreach (var dependency in shouldShowDependencyInstallationDialog)
                {
                    var dependencyApplicationResult = dependency.DependsOnApplication.GetAvailableVersion();
                    if (!dependencyApplicationResult.IsSuccessful)
                    {
                        continue;
                    }

                    var message = string.Format(UniversalInstallerResources.InstallationDependencyMessage,
                        applicationController.Name, dependency.DependsOnApplication.Name);
                    var userAnswerResult = await _dialogService.ShowDialogAsync<ConfirmationResult>(UniversalInstallerViews.ConfirmationDialogView, message);
                    // Cancelling stops the installation and keeps the marks; rejecting clears
                    // every mark and stops.
                    if (userAnswerResult.IsCancelled)
                    {
                        return;
                    }

                    if (userAnswerResult.Result == ConfirmationResult.Rejected)
                    {
                        ClearSelection();
                        return;
                    }

                    // Single throws unless the dependency's controller appears exactly once among
                    // the loaded applications.
                    var applicationViewModel = GetViewModelFor(dependency.DependsOnApplication);
                    applicationViewModel.IsMarkedToInstall = true;
                    controllersToInstall.Add(dependency.DependsOnApplication);
                }
            }

            // Keeps asking until the internet is reachable or the user cancels the dialog, which
            // ends the installation.
            while (!await _networkManager.CheckForInternetAvailabilityAsync())
            {
                //we can't install requirements without internet, we should ask user if he would like to retry
                var dialogParameter = new NetworkErrorDialogParameter(UniversalInstallerResources.InternetConnectionUnavailable, UniversalInstallerResources.AppsCannotBeInstalled);
                var userAnswerResult = await _dialogService.ShowDialogAsync<NetworkErrorDialogResult>(UniversalInstallerViews.NetworkErrorDialogView, dialogParameter);
                if (userAnswerResult.IsCancelled || userAnswerResult.Result == NetworkErrorDialogResult.Cancel)
                {
                    return;
                }
            }

            // One tracking action is sent per controller, including dependencies added above.
            foreach (var applicationController in controllersToInstall)
            {
                TrackerContext.Current.TrackAction(UiActionCategory.Installation, UiAction.InstallApplication, applicationController.Name);
            }

            // The installation dialog receives the final list; the list is then reloaded to show
            // the new state.
            await _dialogService.ShowDialogAsync(UniversalInstallerViews.InstallationDialogView, controllersToInstall);

            _isApplicationsLoaded = await UpdateApplicationsAsync();

            // Reset again after the reload so the install command stays disabled until the user
            // marks applications.
            MarkedAppsCount = 0;
        }

        private void ClearSelection()
        {
            // Unmarking each item raises whatever the view model does on change; the count itself
            // is recomputed through Marked only if the item raises it.
            _applications.ForEach(a => a.IsMarkedToInstall = false);
        }

        private ApplicationViewModel GetViewModelFor(IApplicationController applicationController)
        {
            return _viewModelToControllerDictionary
                .Single(pair => pair.Value == applicationController).Key;
        }

        private ApplicationViewModel CreateFrom(IApplicationController applicationController)
        {
            return new ApplicationViewModel(applicationController, _dialogService, _universalInstallerFoundationConfiguration, _launcher);
        }
    }
}
