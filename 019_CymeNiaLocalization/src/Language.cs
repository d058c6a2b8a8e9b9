/*
 * A language identified by its enum name and its native display name. Instances can only be
 * created inside this assembly, and Equals is not overridden, so comparisons match by reference.
 * Unknown is one shared instance with an empty display name.
 */
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Localization
{
    public class Language
    {
        private static Language _unknownLanguage;

        [SuppressMessage("ReSharper", "ConvertIfStatementToNullCoalescingExpression")]
        public static Language Unknown
        {
            get
            {
                // Created on first access and reused, so callers get the same Unknown instance
                // each time.
                if (_unknownLanguage == null)
                {
                    _unknownLanguage = new Language(LanguageName.Unknown, string.Empty);
                }

                return _unknownLanguage;
            }
        }

        public LanguageName Name { get; }

        public string DisplayName { get; }

        internal Language(LanguageName name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }
    }
}
