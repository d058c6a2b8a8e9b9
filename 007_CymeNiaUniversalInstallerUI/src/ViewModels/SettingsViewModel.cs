/*
 * Drives the settings page. The constructor builds a single navigation entry for SettingsRegion
 * and the two commands. Each arrival on the page tracks it and has the language selector show its
 * stored choice, and leaving the page suspends the selector. The help command takes the report
 * form through InitializeOrRestore, the awaited dialog and Suspend, in that order. Back clears
 * SettingsRegion's history before going back.
 */
using System.Collections.Generic;
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.Interfaces;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using CymeNia.UniversalInstaller.UI.ViewModels.GeneralSettings;
using CymeNia.UniversalInstaller.UI.ViewModels.Navigation;
using CymeNia.Wpf.Dialogs;
using CymeNia.Wpf.Infrastructure;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels
{
    /// <summary>
    /// The settings page: its entries show their pages in SettingsRegion (the general settings
    /// bind LanguageSelector), Need help opens the report form in a dialog, and Back leaves the
    /// page.
    /// </summary>
    [UsedImplicitly]
    public class SettingsViewModel : BindableBase, INavigationAware
    {
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// One report view model is held and passed to every help dialog this page opens, so each
        /// opening shows the same instance.
        /// </summary>
        private readonly IReportingViewModel _reporting;

        public ILanguageSelectorViewModel LanguageSelector { get; }

        public IEnumerable<NavigationCommandViewModel> NavigationCommands { get; }

        public ICommand NeedHelpCommand { get; }

        public ICommand BackCommand { get; }

        public SettingsViewModel(ILanguageSelectorViewModel languageSelector,
            IReportingViewModel reporting,
            IDialogService dialogService,
            INavigationService navigationService)
        {
            LanguageSelector = languageSelector;
            _reporting = reporting;
            _dialogService = dialogService;
            _navigationService = navigationService;

            // A single entry for now; another settings page would be one more
            // NavigationCommandViewModel for SettingsRegion in this array.
            NavigationCommands = new[]
            {
                new NavigationCommandViewModel(UniversalInstallerRegions.SettingsRegion, UniversalInstallerViews.GeneralSettingsView, UniversalInstallerResources.GeneralSettings, navigationService)
            };
            NeedHelpCommand = new DelegateCommand(OpenNeedHelpDialog);
            BackCommand = new DelegateCommand(GoBack);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            TrackerContext.Current.TrackPage(UiPage.GeneralSettings);
            // This restores rather than assigns SelectedLanguage, so arriving on the page neither
            // saves the language again nor tracks a switch.
            LanguageSelector.InitializeOrRestore();
        }

        /// <summary>
        /// The page is reused, with the region it holds.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            LanguageSelector.Suspend();
        }

        private async void OpenNeedHelpDialog()
        {
            _reporting.InitializeOrRestore();
            // Awaiting the dialog keeps Suspend from running until the dialog has closed; as an
            // async void method, any exception here has no caller to reach.
            await _dialogService.ShowDialogAsync(UniversalInstallerViews.NeedHelpDialogView, _reporting);
            _reporting.Suspend();
        }

        /// <summary>
        /// The entries' pages are not gone back through: Back returns to the page before Settings.
        /// </summary>
        private void GoBack()
        {
            _navigationService.ClearNavigationHistory(UniversalInstallerRegions.SettingsRegion);
            _navigationService.GoBack();
        }
    }
}
