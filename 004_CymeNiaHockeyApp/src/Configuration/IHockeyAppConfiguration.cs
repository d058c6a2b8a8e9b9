/*
 * Read-only contract for the HockeyApp application id and the flag that chooses how crash reports
 * are sent.
 */
namespace CymeNia.HockeyApp.Configuration
{
    public interface IHockeyAppConfiguration
    {
        string ApplicationId { get; }

        bool ShouldSendChashReportImmediately { get; }
    }
}
