/*
 * Active-aware language selector that exposes the supported languages and the current choice,
 * raises SelectedLanguageChanged, and lets callers set a Language directly.
 */
using System;
using System.Collections.Generic;
using CymeNia.Localization;
using CymeNia.UniversalInstaller.UI.Interfaces;

namespace CymeNia.UniversalInstaller.UI.ViewModels.GeneralSettings
{
    public interface ILanguageSelectorViewModel : IActiveAwareViewModel
    {
        LanguageViewModel SelectedLanguage { get; }

        IEnumerable<LanguageViewModel> SupportedLanguages { get; }

        event EventHandler SelectedLanguageChanged;

        void SetupLanguage(Language language);
    }
}
