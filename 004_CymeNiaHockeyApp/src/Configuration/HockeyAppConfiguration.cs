/*
 * Exposes HockeyApp settings by reading each value from the application's default settings on
 * every access, so nothing is cached here.
 */
namespace CymeNia.HockeyApp.Configuration
{
    using CymeNia.Common.Annotations;


    [UsedImplicitly]
    public class HockeyAppConfiguration : IHockeyAppConfiguration
    {
        public string ApplicationId => CymeNia.HockeyApp.Properties.Settings.Default.ApplicationId;

        public bool ShouldSendChashReportImmediately => CymeNia.HockeyApp.Properties.Settings.Default.ShouldSendChashReportImmediately;
    }
}
