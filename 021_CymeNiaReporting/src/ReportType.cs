/*
 * Categories a report can be sent under: crash, report or maintenance.
 */
namespace CymeNia.Reporting
{
    public enum ReportType
    {
        Crash,
        Report,
        Maintenance
    }
}
