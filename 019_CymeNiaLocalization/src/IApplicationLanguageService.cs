/*
 * Contract for choosing and applying the program's language. SetUpApplicationLanguage applies the
 * stored or default choice; assigning SelectedApplicationLanguage persists it and raises
 * SelectedApplicationLanguageChanged.
 */
using System;
using System.Collections.Generic;

namespace CymeNia.Localization
{
    public interface IApplicationLanguageService
    {
        Language CurrentApplicationLanguage { get; }

        IReadOnlyCollection<Language> SupportedLanguages { get; }

        Language SelectedApplicationLanguage { get; set; }

        Language DefaultApplicationLanguage { get; }

        event EventHandler SelectedApplicationLanguageChanged;

        void SetUpApplicationLanguage();
    }
}
