/*
 * A machine-wide default language, Language.Unknown when none is set.
 */
namespace CymeNia.Localization
{
    public interface IDefaultApplicationsLanguageManager
    {
        Language DefaultApplicationsLanguage { get; set; }
    }
}
