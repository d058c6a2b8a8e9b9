/*
 * Backs the main modify-application view. It shows the application's name and maps four commands
 * onto the navigation parameter's callbacks. Uninstall is the exception: it first asks for
 * confirmation through a dialog. On confirmation, it invokes the cancel callback, which
 * ModifyApplicationDialogViewModel wires to closing the modification dialog, and then opens the
 * uninstall dialog for the same application. The parameter is only set in OnNavigatedTo, so a
 * command executed before navigation throws NullReferenceException.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.UI.Navigation;
using CymeNia.UniversalInstaller.UI.ViewModels.Dialogs;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using UniversalInstallerResources = CymeNia.UniversalInstaller.Resources.UniversalInstallerResources;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationModification
{
    [UsedImplicitly]
    public class ModifyApplicationMainViewModel : BindableBase, INavigationAware
    {
        [NotNull] private readonly IDialogService _dialogService;
        private ModifyApplicationMainViewNavigationParameter _navigationParameter;
        private string _applicationName;

        public string ApplicationName
        {
            get => _applicationName;
            private set => SetProperty(ref _applicationName, value);
        }

        public ICommand UninstallCommand { get; }
        public ICommand InstallDriversCommand { get; }
        public ICommand UninstallDriversCommand { get; }
        public ICommand CancelCommand { get; }


        public ModifyApplicationMainViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;

            UninstallCommand = new DelegateCommand(Uninstall);
            InstallDriversCommand = new DelegateCommand(InstallDrivers);
            UninstallDriversCommand = new DelegateCommand(UninstallDrivers);
            CancelCommand = new DelegateCommand(Cancel);
        }
        

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _navigationParameter = navigationContext.GetParameter<ModifyApplicationMainViewNavigationParameter>();
            ApplicationName = _navigationParameter.Application.Name;
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance, and each navigation overwrites
        /// _navigationParameter and the displayed name.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void Cancel()
        {
            _navigationParameter.Cancel();
        }

        private async void Uninstall()
        {
            DialogResult<ConfirmationResult> result = await _dialogService.ShowDialogAsync<ConfirmationResult>(
                UniversalInstallerViews.ConfirmationDialogView, UniversalInstallerResources.UninstallConfirmationMessage);

            // Continues only when the dialog was not cancelled and the answer is Confirmed; any
            // other outcome returns without changes.
            if (result.IsCancelled || result.Result != ConfirmationResult.Confirmed)
                return;

            // The modification dialog is closed before the uninstall dialog opens; the application
            // is still read from the field afterwards, since closing does not clear it.
            _navigationParameter.Cancel();
            await _dialogService.ShowDialogAsync(UniversalInstallerViews.UninstallDialogView, _navigationParameter.Application, true);
        }

        private void InstallDrivers()
        {
            _navigationParameter.InstallDrivers();
        }

        private void UninstallDrivers()
        {
            _navigationParameter.UninstallDrivers();
        }
    }
}
