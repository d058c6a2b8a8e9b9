/*
 * Tags used as dictionary keys for each Language. Most are bare language codes, while French
 * (Canada), Czech and Simplified Chinese carry a region. Traditional Chinese uses plain "zh".
 */
namespace CymeNia.Localization
{
    internal static class IetfLanguageTags
    {
        public const string EnglishNeutral = "en";

        public const string SpanishNeutral = "es";

        public const string FrenchCanadian = "fr-CA";

        public const string TurkishNeutral = "tr";

        public const string VietnameseNeutral = "vi";

        public const string ChineseSimplified = "zh-CN";

        public const string ChineseTraditional = "zh";

        public const string Czech = "cs-CZ";

        public const string JapaneseNeutral = "ja";

        public const string KoreanNeutral = "ko";
    }
}
