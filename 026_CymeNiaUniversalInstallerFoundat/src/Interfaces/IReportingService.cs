/*
 * Asynchronous initialization, then sending feedback with contact fields, a message and a
 * ReportType, returning a bool.
 */
using System.Threading.Tasks;
using CymeNia.UniversalInstaller.Foundation.Reporting;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IReportingService
    {
        Task InitializeAsync();

        Task<bool> SendFeedbackAsync(string name, string email, string phone, string building, string message, ReportType reportType);
    }
}
