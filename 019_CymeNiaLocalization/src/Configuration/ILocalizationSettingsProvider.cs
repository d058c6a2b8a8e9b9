/*
 * Supplies the mutable per-user localization settings and persists changes to them on SaveChanges.
 */
namespace CymeNia.Localization.Configuration
{
    public interface ILocalizationSettingsProvider
    {
        LocalizationSettings LocalizationSettings { get; }

        void SaveChanges();
    }
}
