using CymeNia.Localization;

namespace CymeNia.UniversalInstaller.UI.ViewModels.GeneralSettings
{
    /// <summary>
    /// One entry of the language selector's list.
    /// </summary>
    public class LanguageViewModel
    {
        public Language Language { get; }

        public string DisplayName => Language.DisplayName;

        public LanguageViewModel(Language language)
        {
            Language = language;
        }
    }
}
