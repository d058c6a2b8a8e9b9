/*
 * Holds one process-wide IApplicationLanguageService. Assigning again while a non-null value is
 * held throws. Assigning null leaves it unset, so it can still be set later.
 */
using System;
using CymeNia.Localization.Properties;

namespace CymeNia.Localization
{
    public static class ApplicationLanguageServiceContext
    {
        private static IApplicationLanguageService _current;

        public static IApplicationLanguageService Current
        {
            get { return _current; }
            set
            {
                if (_current != null)
                {
                    throw new InvalidOperationException("ApplicationLanguageServiceContext is already initialized.");
                }

                _current = value;
            }
        }
    }
}
