/*
 * The language of the user's system, expressed as a Language.
 */
namespace CymeNia.Localization
{
    public interface ISystemLanguageManager
    {
        Language SystemLanguage { get; }
    }
}
