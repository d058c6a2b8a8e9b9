/*
 * Identifies each language; Unknown is the default value 0, used when no tag matches.
 */
namespace CymeNia.Localization
{
    public enum LanguageName
    {
        Unknown,

        English,

        Spanish,

        FrenchCanadian,

        Turkish,

        Vietnamese,

        ChineseTraditional,

        ChineseSimplified,

        Czech,

        Japanese,

        Korean
    }
}
