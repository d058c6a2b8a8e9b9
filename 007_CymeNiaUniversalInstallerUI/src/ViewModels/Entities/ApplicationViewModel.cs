/*
 * Shows one installable application in the installer UI. The constructor copies the fixed name,
 * icon, description and learn-more link from the IApplicationController, then calls UpdateVersions
 * to fill install state, version and release date. Add and remove only flip IsMarkedToInstall,
 * which raises Marked. Uninstall and Modify each open a dialog and then call UpdateVersions again.
 * The refreshed IsInstalled and AllowToModify re-enable or disable their commands through
 * ObservesProperty. LearnMore hands the fixed URI to the ILauncher.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using CymeNia.Common;
using CymeNia.Common.Extensions;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.ViewModels.ApplicationModification;
using CymeNia.UniversalInstaller.UI.ViewModels.Dialogs;
using CymeNia.Wpf.Dialogs;
using Prism.Commands;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities
{
    [DebuggerDisplay("{Name}")]
    public class ApplicationViewModel : BindableBase
    {
        /// <summary>
        /// Name, Icon, Description and LearnMoreUri are set once in the constructor and never raise
        /// change notifications.
        /// </summary>
        public string Name { get; }
        public byte[] Icon { get; }
        public string Description { get; }
        public Uri LearnMoreUri { get; }

        /// <summary>
        /// Written only by UpdateVersions, from whether the controller reports an installed
        /// version.
        /// </summary>
        private bool _isInstalled;
        public bool IsInstalled
        {
            get { return _isInstalled; }
            private set { SetProperty(ref _isInstalled, value); }
        }

        /// <summary>
        /// True if the application selected for installation, false otherwise.
        /// </summary>
        private bool _isMarkedToInstall;
        public bool IsMarkedToInstall
        {
            get { return _isMarkedToInstall; }
            set
            {
                // SetProperty returns false when the value is unchanged, so running
                // AddToInstallationCommand twice raises Marked only once.
                if (SetProperty(ref _isMarkedToInstall, value))
                {
                    Marked.RaiseEvent(this);
                }
            }
        }

        /// <summary>
        /// Holds the installed version when installed, otherwise the available one; if neither
        /// lookup succeeds, it keeps whatever an earlier UpdateVersions call left, which on first
        /// load is null.
        /// </summary>
        private string _version;
        public string Version
        {
            get { return _version; }
            private set { SetProperty(ref _version, value); }
        }

        private DateTime _releaseDate;
        public DateTime ReleaseDate
        {
            get { return _releaseDate; }
            private set { SetProperty(ref _releaseDate, value); }
        }

        /// <summary>
        /// True only for the Connector application type while it is installed; recomputed on every
        /// UpdateVersions call.
        /// </summary>
        private bool _allowToModify;
        public bool AllowToModify
        {
            get { return _allowToModify; }
            private set { SetProperty(ref _allowToModify, value); }
        }


        public ICommand AddToInstallationCommand { get; }
        public ICommand RemoveFromInstallationCommand { get; }
        public ICommand UninstallCommand { get; }
        public ICommand ModifyCommand { get; }
        public ICommand LearnMoreCommand { get; }


        /// <summary>
        /// Raised after every real change of IsMarkedToInstall, in either direction.
        /// </summary>
        public event EventHandler Marked;


        private readonly IApplicationController _applicationController;
        private readonly IDialogService _dialogService;
        private readonly IUniversalInstallerFoundationConfiguration _universalInstallerFoundationConfiguration;
        private readonly ILauncher _launcher;

        /// <summary>
        /// The dependencies must be stored first, because GetApplicationLearnMoreUri reads the
        /// configuration field. UpdateVersions runs before the commands exist, so their first
        /// can-execute checks see the loaded state.
        /// </summary>
        public ApplicationViewModel(IApplicationController applicationController, IDialogService dialogService, IUniversalInstallerFoundationConfiguration universalInstallerFoundationConfiguration, ILauncher launcher)
        {
            _applicationController = applicationController;
            _dialogService = dialogService;
            _universalInstallerFoundationConfiguration = universalInstallerFoundationConfiguration;
            _launcher = launcher;

            Name = applicationController.Name;
            Icon = applicationController.Icon;
            Description = GetApplicationDescription(applicationController.SupportedApplication);
            LearnMoreUri = GetApplicationLearnMoreUri(applicationController.SupportedApplication);
            UpdateVersions();

            // Uninstall and Modify are re-queried when UpdateVersions changes IsInstalled or AllowToModify.
            UninstallCommand = new DelegateCommand(Uninstall, () => IsInstalled).ObservesProperty(() => IsInstalled);
            AddToInstallationCommand = new DelegateCommand(() => IsMarkedToInstall = true);
            RemoveFromInstallationCommand = new DelegateCommand(() => IsMarkedToInstall = false);
            ModifyCommand = new DelegateCommand<ModifyApplicationParameter>(Modify, modifyAppParam => AllowToModify).ObservesProperty(() => AllowToModify);
            // Not observed, because LearnMoreUri never changes after construction; a null URI
            // leaves this command permanently disabled.
            LearnMoreCommand = new DelegateCommand(LearnMore, () => LearnMoreUri != null);
        }

        /// <summary>
        /// Queries the installed version first and falls back to the available version only when
        /// nothing is installed.
        /// </summary>
        private void UpdateVersions()
        {
            OperationResult<IApplicationVersionController> installedVersionOperationResult = _applicationController.GetInstalledVersion();
            IsInstalled = installedVersionOperationResult.IsSuccessful;
            // Must follow the IsInstalled assignment above, since it reads the freshly set value.
            AllowToModify = _applicationController.SupportedApplication == SupportedApplication.Connector && IsInstalled;

            if (IsInstalled)
            {
                IApplicationVersionController applicationVersionController = installedVersionOperationResult.Result;

                Version = applicationVersionController.Version.ToString(3);
                ReleaseDate = applicationVersionController.ReleaseDate;
            }
            else
            {
                // For an application that is not installed, the version shown is the one that
                // would be installed.
                OperationResult<IApplicationVersionController> availableVersionOperationResult = _applicationController.GetAvailableVersion();

                if (availableVersionOperationResult.IsSuccessful)
                {
                    Version = availableVersionOperationResult.Result.Version.ToString(3);
                    ReleaseDate = availableVersionOperationResult.Result.ReleaseDate;
                }
            }
        }

        /// <summary>
        /// Proceeds only on a confirmed, non-cancelled answer. After the uninstall dialog's task
        /// completes, UpdateVersions refreshes IsInstalled, which re-queries UninstallCommand.
        /// </summary>
        private async void Uninstall()
        {
            DialogResult<ConfirmationResult> result = await _dialogService.ShowDialogAsync<ConfirmationResult>(UniversalInstallerViews.ConfirmationDialogView, UniversalInstallerResources.UninstallConfirmationMessage);

            // Both checks are needed: a cancelled dialog is rejected before its Result is
            // inspected.
            if (!result.IsCancelled && result.Result == ConfirmationResult.Confirmed)
            {
                await _dialogService.ShowDialogAsync(UniversalInstallerViews.UninstallDialogView, _applicationController);
                UpdateVersions();
            }
        }

        /// <summary>
        /// Wraps the controller and the command parameter into the dialog's navigation parameter,
        /// then refreshes state once the dialog's task completes.
        /// </summary>
        private async void Modify(ModifyApplicationParameter param)
        {
            var modifyApplicationDialogNavigationParameter = new ModifyApplicationDialogNavigationParameter(_applicationController, param);
            await _dialogService.ShowDialogAsync(UniversalInstallerViews.ModifyApplicationDialogView, modifyApplicationDialogNavigationParameter);
            UpdateVersions();
        }

        private void LearnMore()
        {
            _launcher.LaunchUri(LearnMoreUri);
        }

        /// <summary>
        /// A SupportedApplication value with no case here throws, which makes the constructor fail
        /// for that application.
        /// </summary>
        private static string GetApplicationDescription(SupportedApplication applicationType)
        {
            switch (applicationType)
            {
                case SupportedApplication.ConciergeLink:
                    return UniversalInstallerResources.ConciergeLinkDescription;
                case SupportedApplication.Connector:
                    return UniversalInstallerResources.ConnectorDescription;
                case SupportedApplication.TimeTracker:
                    return UniversalInstallerResources.TimeTrackerDescription;
                case SupportedApplication.KeyLink:
                    // KeyLink has no description text, and its learn-more URI is null,
                    // which disables LearnMoreCommand.
                    return String.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(applicationType));
            }
        }

        /// <summary>
        /// Instance method because it reads the injected configuration; like
        /// GetApplicationDescription, it throws for unlisted values.
        /// </summary>
        private Uri GetApplicationLearnMoreUri(SupportedApplication applicationType)
        {
            switch (applicationType)
            {
                case SupportedApplication.ConciergeLink:
                    return _universalInstallerFoundationConfiguration.ConciergeLinkLearnMoreUri;
                case SupportedApplication.Connector:
                    return _universalInstallerFoundationConfiguration.ConnectorLearnMoreUri;
                case SupportedApplication.TimeTracker:
                    return _universalInstallerFoundationConfiguration.TimeTrackerLearnMoreUri;
                case SupportedApplication.KeyLink:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException(nameof(applicationType));
            }
        }
    }
}
