/*
 * Translates between IETF language tags and shared Language instances, using one dictionary built
 * in the static constructor. Lookup tries an exact match for region-specific tags first, then
 * falls back to the bare language code, so "en-US" resolves to English. The reverse direction
 * finds the single tag for a language name. Unknown maps to an empty string, and an empty string
 * looks up nothing and comes back as Unknown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CymeNia.Localization
{
    public static class LanguageToIetfTagConverter
    {
        /// <summary>
        /// Requires a lowercase language and an uppercase region, so "en-us" or "zh-Hant" do not
        /// count as region-specific.
        /// </summary>
        private const string RegionSpecificIetfLanguageTagRegExPattern = "^[a-z]{2}-[A-Z]{2}$"; // valid examples: "en-US" (English/United States), "fr-CA" (French/Canada)

        private static readonly IReadOnlyDictionary<string, Language> IetfTags;

        static LanguageToIetfTagConverter()
        {
            // Each Language is created once here, which lets callers compare Language values by
            // reference.
            IetfTags = new Dictionary<string, Language>
            {
                { IetfLanguageTags.EnglishNeutral, new Language(LanguageName.English, LanguageDisplayNames.English) },
                { IetfLanguageTags.SpanishNeutral, new Language(LanguageName.Spanish, LanguageDisplayNames.Spanish) },
                { IetfLanguageTags.FrenchCanadian, new Language(LanguageName.FrenchCanadian, LanguageDisplayNames.FrenchCanadian) },
                { IetfLanguageTags.TurkishNeutral, new Language(LanguageName.Turkish, LanguageDisplayNames.Turkish) },
                { IetfLanguageTags.VietnameseNeutral, new Language(LanguageName.Vietnamese, LanguageDisplayNames.Vietnamese) },
                { IetfLanguageTags.ChineseSimplified, new Language(LanguageName.ChineseSimplified, LanguageDisplayNames.ChineseSimplified) },
                { IetfLanguageTags.ChineseTraditional, new Language(LanguageName.ChineseTraditional, LanguageDisplayNames.ChineseTraditional) },
                { IetfLanguageTags.Czech, new Language(LanguageName.Czech, LanguageDisplayNames.Czech) },
                { IetfLanguageTags.JapaneseNeutral, new Language(LanguageName.Japanese, LanguageDisplayNames.Japanese) },
                { IetfLanguageTags.KoreanNeutral, new Language(LanguageName.Korean, LanguageDisplayNames.Korean) }
            };
        }

        public static Language GetLanguageByIetfTag(string ietfLanguageTag)
        {
            string neutralIetfLanguageTag;
            // Both must hold: for example "zh-CN" has its own entry and returns Simplified Chinese
            // rather than the "zh" entry.
            if (CheckIfIetfLanguageTagIsRegionSpecific(ietfLanguageTag, out neutralIetfLanguageTag)
                && IetfTags.TryGetValue(ietfLanguageTag, out var language))
            {
                return language;
            }

            // Example: "en-GB" has no exact entry, so its neutral "en" gives English. "zh-TW"
            // gives Traditional Chinese through "zh". "fr-FR" reduces to "fr", which has no entry,
            // so it gives Unknown.
            return IetfTags.TryGetValue(neutralIetfLanguageTag, out language)
                ? language
                : Language.Unknown;
        }

        public static string GetIetfLanguageTag(Language language)
        {
            // Matches by Name, so any Language with a known name finds its tag; Single relies on
            // each name appearing once in the table.
            return language.Name == LanguageName.Unknown
                ? string.Empty
                : IetfTags.Single(pair => pair.Value.Name == language.Name).Key;
        }

        private static bool CheckIfIetfLanguageTagIsRegionSpecific(
            string ietfLanguageTag,
            out string neutralIetfLanguageTag)
        {
            bool isRegionSpecific = Regex.IsMatch(ietfLanguageTag, RegionSpecificIetfLanguageTagRegExPattern);
            // For example "en-US" yields "en"; a tag that does not match, such as "zh-Hant-TW", is
            // passed through unchanged and looked up as is.
            neutralIetfLanguageTag = isRegionSpecific
                ? ietfLanguageTag.Split('-').First()
                : ietfLanguageTag;

            return isRegionSpecific;
        }
    }
}
