/*
 * Gets or sets the language the running program currently uses.
 */
namespace CymeNia.Localization
{
    public interface IApplicationLanguageManager
    {
        Language CurrentApplicationLanguage { get; set; }
    }
}
