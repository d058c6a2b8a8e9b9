/*
 * Declares get-only access to a LocalizationSettings instance and a SaveChanges operation.
 */
namespace CymeNia.Localization.Configuration
{
    public interface ILocalizationSettingsSettingsProvider
    {
        LocalizationSettings LocalizationSettings { get; }

        void SaveChanges();
    }
}
