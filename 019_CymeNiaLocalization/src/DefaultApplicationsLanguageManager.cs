/*
 * Reads and writes a machine-wide default language, stored as an IETF tag in a LocalMachine
 * registry value through an injected registry editor. A missing key or an empty value reads as
 * Language.Unknown. Writing Unknown deletes the value instead of storing an empty tag, so reading
 * and writing agree.
 */
using CymeNia.Common.Annotations;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Localization
{
    [UsedImplicitly]
    public class DefaultApplicationsLanguageManager : IDefaultApplicationsLanguageManager
    {
        private const string DefaultApplicationsLanguageRegistryKeyName = "SOFTWARE\\CymeNia";

        private const string DefaultApplicationsLanguageRegistryValueName = "DefaultApplicationsLanguage";

        private readonly IRegistryEditor _registryEditor;

        public Language DefaultApplicationsLanguage
        {
            get
            {
                // A missing key returns Unknown without reading the value at all.
                if (!_registryEditor.CheckRegistryKeyExists(DefaultApplicationsLanguageRegistryKeyName, RegistryHive.LocalMachine))
                {
                    return Language.Unknown;
                }

                var defaultApplicationsLanguageTag = _registryEditor.GetRegistryValue<string>(DefaultApplicationsLanguageRegistryKeyName, DefaultApplicationsLanguageRegistryValueName, RegistryHive.LocalMachine);

                return string.IsNullOrEmpty(defaultApplicationsLanguageTag)
                    ? Language.Unknown
                    : LanguageToIetfTagConverter.GetLanguageByIetfTag(defaultApplicationsLanguageTag);
            }
            set
            {
                if (value == Language.Unknown)
                {
                    // Only the value is removed; the key itself stays in place.
                    _registryEditor.DeleteRegistryValue(DefaultApplicationsLanguageRegistryKeyName, DefaultApplicationsLanguageRegistryValueName, RegistryHive.LocalMachine);

                    return;
                }

                string ietfLanguageTag = LanguageToIetfTagConverter.GetIetfLanguageTag(value);
                // For example FrenchCanadian is written as "fr-CA".
                _registryEditor.SetRegistryValue(DefaultApplicationsLanguageRegistryKeyName, DefaultApplicationsLanguageRegistryValueName, ietfLanguageTag, RegistryHive.LocalMachine);
            }
        }

        public DefaultApplicationsLanguageManager(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }
    }
}
