/*
 * Decides which language the program runs in. It weighs a persisted user choice, the operating
 * system language, a machine-wide default and a fallback, all kept as IETF tags in configuration
 * and converted to Language objects when read. SetUpApplicationLanguage applies the choice: with
 * no stored selection it picks the default. Otherwise it keeps the stored selection, unless that
 * selection equalled a system language that has since changed; then it re-derives the default. It
 * records the current system language each time so the next run can detect such a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Localization.Configuration;

namespace CymeNia.Localization
{
    [UsedImplicitly]
    public class ApplicationLanguageService : IApplicationLanguageService
    {
        private readonly IApplicationLanguageManager _applicationLanguageManager;

        private readonly ISystemLanguageManager _systemLanguageManager;

        private readonly IApplicationLanguageConfiguration _applicationLanguageConfiguration;

        private readonly IDefaultApplicationsLanguageManager _defaultApplicationsLanguageManager;

        private Language PreviousSystemLanguage 
        {
            get { return LanguageToIetfTagConverter.GetLanguageByIetfTag(_applicationLanguageConfiguration.PreviousSystemLanguage); }
            set { _applicationLanguageConfiguration.PreviousSystemLanguage = LanguageToIetfTagConverter.GetIetfLanguageTag(value); }
        }

        private Language FallbackApplicationLanguage
        {
            get { return LanguageToIetfTagConverter.GetLanguageByIetfTag(_applicationLanguageConfiguration.FallbackApplicationLanguage); }
        }

        public Language CurrentApplicationLanguage
        {
            get { return _applicationLanguageManager.CurrentApplicationLanguage; }
        }

        /// <summary>
        /// A new list is built on each access, and an unrecognized tag becomes Language.Unknown.
        /// Contains on it compares by reference, which works because the converter hands out one
        /// shared instance per language.
        /// </summary>
        public IReadOnlyCollection<Language> SupportedLanguages
        {
            get { return _applicationLanguageConfiguration.SupportedLanguages.Select(LanguageToIetfTagConverter.GetLanguageByIetfTag).ToList(); }
        }

        public Language SelectedApplicationLanguage
        {
            get
            {
                // A null or empty stored tag is turned into Unknown here, so it never reaches the
                // converter.
                return string.IsNullOrEmpty(_applicationLanguageConfiguration.SelectedApplicationLanguage)
                    ? Language.Unknown
                    : LanguageToIetfTagConverter.GetLanguageByIetfTag(_applicationLanguageConfiguration.SelectedApplicationLanguage);
            }
            set
            {
                // Unknown is stored as an empty string, which the getter reads back as Unknown.
                _applicationLanguageConfiguration.SelectedApplicationLanguage = LanguageToIetfTagConverter.GetIetfLanguageTag(value);

                // The hook runs after the value is persisted and before subscribers are notified.
                OnSelectedLanguageChanged();

                SelectedApplicationLanguageChanged.RaiseEvent(this);
            }
        }

        public Language DefaultApplicationLanguage
        {
            get
            {
                // Priority is machine default, then system language, then fallback. For example,
                // with no registry default and a German system language (no entry, so Unknown and
                // unsupported), the result is the fallback, "en" by default.
                if (SupportedLanguages.Contains(_defaultApplicationsLanguageManager.DefaultApplicationsLanguage))
                {
                    return _defaultApplicationsLanguageManager.DefaultApplicationsLanguage;
                }

                return SupportedLanguages.Contains(_systemLanguageManager.SystemLanguage)
                    ? _systemLanguageManager.SystemLanguage
                    : FallbackApplicationLanguage;
            }
        }

        public event EventHandler SelectedApplicationLanguageChanged;

        public ApplicationLanguageService(
            IApplicationLanguageManager applicationLanguageManager,
            ISystemLanguageManager systemLanguageManager,
            IApplicationLanguageConfiguration applicationLanguageConfiguration,
            IDefaultApplicationsLanguageManager defaultApplicationsLanguageManager)
        {
            _applicationLanguageManager = applicationLanguageManager;
            _systemLanguageManager = systemLanguageManager;
            _applicationLanguageConfiguration = applicationLanguageConfiguration;
            _defaultApplicationsLanguageManager = defaultApplicationsLanguageManager;
        }

        public void SetUpApplicationLanguage()
        {
            // No stored selection: choose and persist the default, and record the system language
            // for the next run.
            if (SelectedApplicationLanguage.Name == LanguageName.Unknown)
            {
                PreviousSystemLanguage = _systemLanguageManager.SystemLanguage;
                // The assignment runs right to left: the selection is persisted and the event
                // raised, then the same value is applied to the thread cultures.
                _applicationLanguageManager.CurrentApplicationLanguage = SelectedApplicationLanguage = DefaultApplicationLanguage;

                return;
            }

            // An unsupported previous system language is replaced by the fallback, the same
            // substitution DefaultApplicationLanguage makes, so a selection that came from that
            // substitution still matches.
            Language previousSystemLanguage = SupportedLanguages.Contains(PreviousSystemLanguage)
                ? PreviousSystemLanguage
                : FallbackApplicationLanguage;

            // Example: previous system Spanish, selection Spanish, system now French (Canada)
            // gives true, so the default is re-derived. If the system is still Spanish, the result
            // is false and Spanish stays.
            bool isDefaultApplicationLanguage = SelectedApplicationLanguage == previousSystemLanguage && previousSystemLanguage != _systemLanguageManager.SystemLanguage;
            // Saved before branching, so the new system language is recorded in both cases.
            PreviousSystemLanguage = _systemLanguageManager.SystemLanguage;

            if (isDefaultApplicationLanguage)
            {
                _applicationLanguageManager.CurrentApplicationLanguage = SelectedApplicationLanguage = DefaultApplicationLanguage;
            }
            else
            {
                // Only the stored selection is applied; nothing is written and no change event is
                // raised on this path.
                _applicationLanguageManager.CurrentApplicationLanguage = SelectedApplicationLanguage;
            }
        }

        /// <summary>
        /// Empty by default; an override runs after the new selection is saved and before
        /// SelectedApplicationLanguageChanged fires.
        /// </summary>
        protected virtual void OnSelectedLanguageChanged()
        {

        }
    }
}
