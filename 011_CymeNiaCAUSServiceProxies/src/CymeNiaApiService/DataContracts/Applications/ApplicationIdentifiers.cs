/*
 * Exposes each application's numeric id as read from the project's generated settings rather than
 * a literal, so the ids come from configuration.
 */
namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
    public static class ApplicationIdentifiers
    {
        public static int ConciergeLinkId => Properties.Settings.Default.ConciergeLinkId;
        public static int ConnectorId => Properties.Settings.Default.ConnectorId;
        public static int TimeTrackerId => Properties.Settings.Default.TimeTrackerId;
        public static int KeyLinkId => Properties.Settings.Default.KeyLinkId;

    }
}
