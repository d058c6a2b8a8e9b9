/*
 * The kinds of report SendFeedbackAsync can send: a crash or a report.
 */
namespace CymeNia.UniversalInstaller.Foundation.Reporting
{
    public enum ReportType
    {
        Crash,
        Report
    }
}
