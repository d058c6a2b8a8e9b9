/*
 * Creates a new report builder for each report.
 */
namespace CymeNia.Reporting.Interfaces
{
    public interface IReportBuilderFactory
    {
        IReportBuilder Create();
    }
}
