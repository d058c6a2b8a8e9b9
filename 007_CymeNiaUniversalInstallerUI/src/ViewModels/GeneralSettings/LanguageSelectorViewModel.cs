using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Localization;
using CymeNia.UniversalInstaller.UI.InteractionTracking;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.GeneralSettings
{
    /// <summary>
    /// The general settings' language list over 019's service: a selection is saved there and
    /// applied by the set-up of the next start.
    /// </summary>
    [UsedImplicitly]
    public class LanguageSelectorViewModel : BindableBase, ILanguageSelectorViewModel
    {
        private readonly IApplicationLanguageService _applicationLanguageService;
        private LanguageViewModel _selectedLanguage;

        public IEnumerable<LanguageViewModel> SupportedLanguages { get; }

        public LanguageViewModel SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                if (!SetProperty(ref _selectedLanguage, value))
                {
                    return;
                }

                _applicationLanguageService.SelectedApplicationLanguage = value.Language;
                TrackerContext.Current.TrackAction(UiActionCategory.Settings, UiAction.SwitchLanguage, value.DisplayName);
                SelectedLanguageChanged.RaiseEvent(this);
            }
        }

        public event EventHandler SelectedLanguageChanged;

        public LanguageSelectorViewModel(IApplicationLanguageService applicationLanguageService)
        {
            _applicationLanguageService = applicationLanguageService;
            // The list is built once, so a bound list never loses its selection.
            SupportedLanguages = applicationLanguageService.SupportedLanguages.Select(language => new LanguageViewModel(language)).ToList();
        }

        /// <summary>
        /// Shows the stored selection without saving it again.
        /// </summary>
        public void InitializeOrRestore()
        {
            SetProperty(ref _selectedLanguage, GetViewModelFor(_applicationLanguageService.SelectedApplicationLanguage), nameof(SelectedLanguage));
        }

        public void Suspend()
        {
        }

        public void SetupLanguage(Language language)
        {
            SelectedLanguage = GetViewModelFor(language);
        }

        private LanguageViewModel GetViewModelFor(Language language)
        {
            return SupportedLanguages.FirstOrDefault(languageViewModel => languageViewModel.Language == language);
        }
    }
}
