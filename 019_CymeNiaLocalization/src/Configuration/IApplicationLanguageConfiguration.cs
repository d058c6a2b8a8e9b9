/*
 * Language settings as raw IETF tag strings; ApplicationLanguageService converts them and treats
 * an empty selection as none.
 */
using System.Collections.Generic;

namespace CymeNia.Localization.Configuration
{
    public interface IApplicationLanguageConfiguration
    {
        IReadOnlyList<string> SupportedLanguages { get; }

        string FallbackApplicationLanguage { get; }

        string PreviousSystemLanguage { get; set; }

        string SelectedApplicationLanguage { get; set; }
    }
}
