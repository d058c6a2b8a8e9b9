/*
 * Backs the language configuration with two stores. The supported list and fallback come from
 * application-scoped Settings. The previous system language and the user's selection live in a
 * LocalizationSettings object from an injected provider, and each write to those two is saved at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Localization.Properties;

namespace CymeNia.Localization.Configuration
{
    [UsedImplicitly]
    public class ApplicationLanguageConfiguration : IApplicationLanguageConfiguration
    {
        private readonly ILocalizationSettingsProvider _localizationSettingsProvider;

        /// <summary>
        /// Fetched from the provider on every access rather than cached here.
        /// </summary>
        private LocalizationSettings LocalizationSettings => _localizationSettingsProvider.LocalizationSettings;

        /// <summary>
        /// Splits the pipe-separated setting on every read. For example "cs-CZ|en|es" gives
        /// ["cs-CZ", "en", "es"], in a new list each time.
        /// </summary>
        public IReadOnlyList<string> SupportedLanguages => Settings.Default.SupportedLanguages.Split('|').ToList();

        public string FallbackApplicationLanguage => Settings.Default.FallbackApplicationLanguage;

        public string PreviousSystemLanguage
        {
            get { return LocalizationSettings.PreviousSystemLanguage; }
            set
            {
                LocalizationSettings.PreviousSystemLanguage = value;
                _localizationSettingsProvider.SaveChanges();
            }
        }
        
        public string SelectedApplicationLanguage
        {
            get { return LocalizationSettings.SelectedApplicationLanguage; }
            set
            {
                LocalizationSettings.SelectedApplicationLanguage = value;
                _localizationSettingsProvider.SaveChanges();
            }
        }

        public ApplicationLanguageConfiguration(ILocalizationSettingsProvider localizationSettingsProvider)
        {
            _localizationSettingsProvider = localizationSettingsProvider;
        }
    }
}
