/*
 * Each language's name written in that language itself, exposed as Language.DisplayName. The
 * converter pairs each name with its enum value and IETF tag.
 */
namespace CymeNia.Localization
{
    internal static class LanguageDisplayNames
    {
        public const string English = "English";

        public const string Spanish = "Español";

        public const string FrenchCanadian = "Français (Canada)";

        public const string Turkish = "Türkçe";

        public const string Vietnamese = "Tiếng Việt";

        public const string ChineseSimplified = "简体中文";

        public const string ChineseTraditional = "繁體中文";

        public const string Czech = "Česky";

        public const string Japanese = "日本語";

        public const string Korean = "한국어";
    }
}
