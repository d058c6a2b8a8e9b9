/*
 * Holds two per-user IETF tags: the system language recorded at the last setup and the user's
 * chosen language.
 */
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Localization.Configuration
{
    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
    public sealed class LocalizationSettings
    {
        public string PreviousSystemLanguage { get; set; }

        public string SelectedApplicationLanguage { get; set; }
    }
}
