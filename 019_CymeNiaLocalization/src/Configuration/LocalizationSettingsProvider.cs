/*
 * Copies the two stored language values into one LocalizationSettings object when it is
 * constructed. Callers change that object, and SaveChanges writes both values back and persists
 * them.
 */
using CymeNia.Common.Annotations;
using CymeNia.Localization.Properties;

namespace CymeNia.Localization.Configuration
{
    /// <summary>
    /// Keeps the localization settings in the user-scoped values of the part's Settings.
    /// </summary>
    [UsedImplicitly]
    public class LocalizationSettingsProvider : ILocalizationSettingsProvider
    {
        public LocalizationSettings LocalizationSettings { get; }

        public LocalizationSettingsProvider()
        {
            // Read only once here, so later changes to the stored settings are not seen through
            // this instance.
            LocalizationSettings = new LocalizationSettings
            {
                PreviousSystemLanguage = Settings.Default.PreviousSystemLanguage,
                SelectedApplicationLanguage = Settings.Default.SelectedApplicationLanguage
            };
        }

        public void SaveChanges()
        {
            Settings.Default.PreviousSystemLanguage = LocalizationSettings.PreviousSystemLanguage;
            Settings.Default.SelectedApplicationLanguage = LocalizationSettings.SelectedApplicationLanguage;
            // Without Save, the two assignments above stay in memory only and are not kept after
            // the process ends.
            Settings.Default.Save();
        }
    }
}
